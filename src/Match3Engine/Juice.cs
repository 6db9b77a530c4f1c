/*
 * A jar of jam (the level's carry chips): it cannot be matched or blasted and only falls; when it
 * rests on an exit slot it is carried off the board and counts for the jam goal.
 */
namespace Match3Engine
{
    public class Juice : ChipBehaviour
    {
        void Awake()
        {
            Chip chip = GetChip();
            chip.chipType = "Juice";
            chip.id = Constants.COLLECT_JAM_ID;
            chip.lockMatch = true;
            chip.lockDestroy = true;
            chip.bonus = true;
        }

        /// <summary>Leaves the board through an exit slot and reports the jam goal.</summary>
        public void Carry()
        {
            Chip chip = GetChip();
            if (chip.destroing)
            {
                return;
            }
            chip.destroing = true;
            if (SessionAssistant.logic != null)
            {
                SessionAssistant.logic.Collect(new CollectItemData { id = Constants.COLLECT_JAM_ID, item = transform, bornPos = transform.position });
            }
            Despawn();
        }

        void ClearChipFunction()
        {
            // Only a booster on a locked jar gets here; the jar breaks without counting.
            Despawn();
        }
    }
}
