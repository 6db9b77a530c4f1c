/*
 * Pairs a tutorial name with two predicates, one deciding when to schedule it and one when it may
 * be shown; each is invoked afresh on every call, so results reflect current game state.
 */
using System;

public class SchedulableFUE
{
    public string Name { get; private set; }
    
    private Func<bool> _shouldSheduleCondition;
    private Func<bool> _shouldLoadCondition;
    
    public SchedulableFUE(string fueName, Func<bool> shouldScheduleCondition, Func<bool> shouldLoadCondition)
    {
        Name = fueName;

        _shouldSheduleCondition = shouldScheduleCondition;
        _shouldLoadCondition = shouldLoadCondition;
    }
    
    public bool ShouldScheduleFUE()
    {
        return _shouldSheduleCondition.Invoke();
    }
    
    public bool ShouldShowFUE()
    {
        return _shouldLoadCondition.Invoke();
    }
}
