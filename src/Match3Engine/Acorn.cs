/*
 * An acorn (the level's trash chips): it fills a slot, matches nothing and breaks when a match
 * happens next to it or a blast reaches it.
 */
namespace Match3Engine
{
    public class Acorn : ChipBehaviour
    {
        void Awake()
        {
            Chip chip = GetChip();
            chip.chipType = "Acorn";
            chip.id = 14;
            chip.lockMatch = true;
            chip.friable = true;
            chip.bonus = true;
        }

        void ClearChipFunction()
        {
            MonoSingleton<PoolManager>.Instance.GrassCrushEffect_Pools[0].GetObject().Spawn(null, transform.position);
            AudioAssistant.Shot("ChipCrush");
            Despawn();
        }
    }
}
