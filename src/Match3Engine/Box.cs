/*
 * A box over a slot (cell attribute box): box_level hits break it, box_color makes it a colour box.
 * What the level put in it (a chip, a firework, a bomb, a line bomb or a free-moves cap) appears
 * in the slot when it breaks.
 */
using Match3Level;

namespace Match3Engine
{
    public class Box : Block
    {
        /// <summary>The cell's box kind (LevelData.BOX_*).</summary>
        public string content = LevelData.BOX_EMPTY;
        public int freeMoves;

        protected override void Crush()
        {
            Slot s = slot;
            base.Crush();
            if (s == null || FieldAssistant.main == null)
            {
                return;
            }
            switch (content)
            {
                case LevelData.BOX_WITH_CHIP:
                    FieldAssistant.main.GetNewSimpleChip(s, color >= 0 ? color : ChipSet.GetRandomChipId());
                    break;
                case LevelData.BOX_WITH_FIRECRACKER:
                    FieldAssistant.main.AddFirework(s, color >= 0 ? color : ChipSet.GetRandomChipId());
                    break;
                case LevelData.BOX_WITH_BOMB:
                    FieldAssistant.main.AddPowerup(s.x, s.y, 0);
                    break;
                case LevelData.BOX_WITH_LIGHTNING:
                    FieldAssistant.main.AddCrossBomb(s);
                    break;
                case LevelData.BOX_WITH_FREE_MOVES:
                    FieldAssistant.main.AddCap(s, freeMoves);
                    break;
            }
        }

        protected override UnityPool<ParticleEffectBase> CrushEffectPool(PoolManager pools)
        {
            return color >= 0 ? pools.ColorBoxCrushEffect_Pool : base.CrushEffectPool(pools);
        }
    }
}
