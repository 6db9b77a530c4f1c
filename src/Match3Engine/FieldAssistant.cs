/*
 * Builds and keeps the board. CreateField lays out a level's cells as slots (prefabs from
 * ContentAssistant, chips from the PoolManager pools): chips of the cell's colour or drawn from
 * ChipSet without ready matches, grounds, moles, boxes, stones, locks, jelly, water, the treasure
 * gnomes and the lawn rollers. It answers where things are (slots by position, chips, bombs,
 * rainbows, and an item cache by type), makes new pieces in slots, and runs one step of gravity:
 * chips fall one row (or slide down past a sealed column) and generators make new chips. main
 * keeps pointing at the last field, so pieces destroyed with the scene can still leave its lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Match3Level;
using UnityEngine;

namespace Match3Engine
{
    /// <summary>
    /// Builds and holds the board a level plays on, in a grid where x grows to the right and y
    /// grows upward (row 0 is the bottom). CreateField clears the previous board, makes a slot for
    /// each existing cell, links each slot to its neighbours, marks generators and exits, fills the
    /// cells bottom-up, then adds gnomes and rollers and fits the camera. The static fieldWidth and
    /// fieldHeight set there are also read by SlotPosition and GravityStep. Blocks register
    /// themselves in the type-keyed item cache, which ClearField empties along with the slot lists.
    /// GravityStep makes one pass of falls, refills and diagonal slides, and reports whether
    /// anything changed.
    /// </summary>
    public class FieldAssistant : MonoBehaviour
    {
        public static FieldAssistant main;
        public static int fieldWidth;
        public static int fieldHeight;

        /// <summary>World distance between neighbour slots.</summary>
        public float slotSize = 1f;

        /// <summary>
        /// Indexed [x, y]. Cells that do not exist stay null, and the array is 0 by 0 before a
        /// board is built, so GetSlot answers null for both holes and off-board positions.
        /// </summary>
        private Slot[,] _slots = new Slot[0, 0];
        /// <summary>
        /// Keyed by the exact runtime type from GetType, so a Box is filed under Box, and a lookup
        /// by typeof(Block) does not find it.
        /// </summary>
        private readonly Dictionary<Type, List<Component>> _cache = new Dictionary<Type, List<Component>>();

        public List<Slot> allSlots { get; private set; }
        public List<Bomb> allBombs { get; private set; }
        public List<Rainbow> allRainbows { get; private set; }

        /// <summary>Every chip that sits in a slot now.</summary>
        public List<Chip> allChips
        {
            // Builds a new list on every read, in allSlots order (bottom row first). Iterating or
            // changing it does not touch the board.
            get
            {
                var chips = new List<Chip>();
                foreach (Slot s in allSlots)
                {
                    Chip c = s.GetChip();
                    if (c != null)
                    {
                        chips.Add(c);
                    }
                }
                return chips;
            }
        }

        void Awake()
        {
            // The lists are created here, so CreateField and ClearField need Awake to have run
            // first.
            main = this;
            allSlots = new List<Slot>();
            allBombs = new List<Bomb>();
            allRainbows = new List<Rainbow>();
        }

        public Slot GetSlot(int x, int y)
        {
            if (x < 0 || y < 0 || x >= _slots.GetLength(0) || y >= _slots.GetLength(1))
            {
                return null;
            }
            return _slots[x, y];
        }

        #region ITEM CACHE

        public void CacheItem(Component item)
        {
            // The Contains check makes a repeated CacheItem call a no-op, so an item is never
            // listed twice.
            List<Component> list = GetCachedItems(item.GetType());
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }

        public void RemoveCachedItem(Component item)
        {
            List<Component> list;
            // Unlike GetCachedItems, this does not create an entry for an unknown type.
            if (_cache.TryGetValue(item.GetType(), out list))
            {
                list.Remove(item);
            }
        }

        /// <summary>The live list of cached items of that exact type (empty when there are none).</summary>
        public List<Component> GetCachedItems(Type type)
        {
            // A missing type gets an empty list that is stored, so the caller receives the same
            // live list that later CacheItem calls fill. A caller whose loop makes items remove
            // themselves must iterate over a copy; CollectLevelLogic.Collect does this with
            // ToArray.
            List<Component> list;
            if (!_cache.TryGetValue(type, out list))
            {
                list = new List<Component>();
                _cache[type] = list;
            }
            return list;
        }

        public bool HasCachedItems(Type type)
        {
            List<Component> list;
            // Uses TryGetValue so asking about a type adds no entry to the cache.
            return _cache.TryGetValue(type, out list) && list.Count > 0;
        }

        #endregion

        /// <summary>A random slot that passes filter, preferring those that also pass prefer; null if none passes.</summary>
        public Slot GetRandomSlot(Func<Slot, bool> filter, Func<Slot, bool> prefer)
        {
            // filter is called on every slot and must not be null, while a null prefer counts
            // every passing slot as preferred. For example, with 5 slots passing and 2 preferred,
            // the pick is made from those 2.
            var passed = new List<Slot>();
            var preferred = new List<Slot>();
            foreach (Slot s in allSlots)
            {
                if (filter(s))
                {
                    passed.Add(s);
                    if (prefer == null || prefer(s))
                    {
                        preferred.Add(s);
                    }
                }
            }
            // When nothing passes prefer, the pick falls back to any slot that passed filter.
            List<Slot> from = preferred.Count > 0 ? preferred : passed;
            return from.Count > 0 ? from[UnityEngine.Random.Range(0, from.Count)] : null;
        }

        /// <summary>A lock or a box holds the slot; withChipLocks also counts a chip that cannot be swapped.</summary>
        public bool IsSlotLocked(Slot slot, bool withChipLocks)
        {
            if (slot.IsLocked())
            {
                return true;
            }
            Chip chip = slot.GetChip();
            return withChipLocks && chip != null && chip.lockSwap;
        }

        /// <summary>The plain colour most chips on the board have (the lowest on a tie, 0 on an empty board).</summary>
        public int GetMostCommonChipId()
        {
            // Only chips with no power-up and a colour id from 0 to 5 are counted. Bombs and other
            // pieces are ignored.
            var counts = new int[Constants.CHIP_COLORS];
            foreach (Chip c in allChips)
            {
                if (c.powerup == Chip.PowerupType.None && c.id >= 0 && c.id < Constants.CHIP_COLORS)
                {
                    counts[c.id]++;
                }
            }
            int best = 0;
            for (int i = 1; i < counts.Length; i++)
            {
                // A strict greater-than keeps the lower id on a tie. For counts {2, 5, 5, 1, 0, 0}
                // the result is 1.
                if (counts[i] > counts[best])
                {
                    best = i;
                }
            }
            return best;
        }

        #region FIELD BUILDING

        public void CreateField(Field field, FieldData data)
        {
            // The previous board's slots and cached items are destroyed before the grid is
            // reallocated.
            ClearField();
            fieldWidth = field.width;
            fieldHeight = field.height;
            _slots = new Slot[fieldWidth, fieldHeight];

            bool bornPoints = false;
            bool exitPoints = false;
            for (int y = 0; y < fieldHeight; y++)
            {
                // A row shorter than fieldWidth leaves its remaining cells as holes. data.lines
                // must hold a row for each y below fieldHeight.
                for (int x = 0; x < fieldWidth && x < data.lines[y].Count; x++)
                {
                    CellData cell = data.GetCell(x, y);
                    // If any existing cell is marked as a born point or fountain, only marked
                    // cells generate chips; likewise for exit marks.
                    bornPoints |= cell.exists && (cell.isBornPoint || cell.isChipsFountain);
                    exitPoints |= cell.exists && cell.isExitPoint;
                    if (cell.exists)
                    {
                        _slots[x, y] = CreateSlot(x, y);
                    }
                }
            }
            foreach (Slot s in allSlots)
            {
                // Neighbours are linked only after every slot exists. A hole or the board edge
                // leaves the side null.
                s[Side.Top] = GetSlot(s.x, s.y + 1);
                s[Side.Bottom] = GetSlot(s.x, s.y - 1);
                s[Side.Right] = GetSlot(s.x + 1, s.y);
                s[Side.Left] = GetSlot(s.x - 1, s.y);
                CellData cell = data.GetCell(s.x, s.y);
                // With no born marks, a slot whose Top is null generates chips. For example, in a
                // column whose cell at y=2 is a hole, the slot at y=1 becomes a generator.
                s.generator = bornPoints ? cell.isBornPoint || cell.isChipsFountain : s[Side.Top] == null;
                s.exit = exitPoints ? cell.isExitPoint : s[Side.Bottom] == null;
            }
            // Filled bottom-up, left to right, so a drawn colour can avoid the two chips below and to the left.
            for (int y = 0; y < fieldHeight; y++)
            {
                for (int x = 0; x < fieldWidth; x++)
                {
                    Slot s = _slots[x, y];
                    if (s != null)
                    {
                        FillCell(s, data.GetCell(x, y));
                    }
                }
            }
            // Gnomes and rollers are placed after FillCell, so a roller replaces the chip already
            // drawn for its slot.
            if (data.treasures != null)
            {
                foreach (Treasure t in data.treasures)
                {
                    CreateGnome(t);
                }
            }
            if (data.lawnMowers != null)
            {
                foreach (LawnMower m in data.lawnMowers)
                {
                    CreateRoller(m);
                }
            }
            if (FieldCamera.Instance != null)
            {
                FieldCamera.Instance.FitField(fieldWidth * slotSize, fieldHeight * slotSize);
            }
        }

        /// <summary>Removes the board of the previous level.</summary>
        public void ClearField()
        {
            // Destroying a slot object also removes whatever is parented to it, such as blocks and
            // jelly.
            foreach (Slot s in allSlots)
            {
                if (s != null)
                {
                    Destroy(s.gameObject);
                }
            }
            foreach (List<Component> list in _cache.Values)
            {
                foreach (Component c in list)
                {
                    // Slots are skipped here because they were already destroyed above. Destroy
                    // takes effect at frame end, so the items' own OnDestroy removal runs after
                    // the cache is cleared.
                    if (c != null && !(c is Slot))
                    {
                        Destroy(c.gameObject);
                    }
                }
            }
            _cache.Clear();
            allSlots.Clear();
            allBombs.Clear();
            allRainbows.Clear();
            // Until the next CreateField, GetSlot returns null everywhere and GravityStep finds no
            // slots.
            _slots = new Slot[0, 0];
        }

        private Vector3 SlotPosition(int x, int y)
        {
            // Centres the board on this object. With width 7 and slotSize 1, x=0 lies at -3 and
            // x=6 at +3. With width 8, x=0 lies at -3.5. fieldWidth and fieldHeight must already
            // hold the new size.
            return transform.position + new Vector3((x - (fieldWidth - 1) / 2f) * slotSize, (y - (fieldHeight - 1) / 2f) * slotSize, 0f);
        }

        private Slot CreateSlot(int x, int y)
        {
            GameObject go = ContentAssistant.main.GetItem("Slot", SlotPosition(x, y));
            go.name = "Slot_" + x + "_" + y;
            go.transform.SetParent(transform, true);
            // Whatever the prefab carries, each slot ends up with Slot, SlotForChip and a 2D
            // collider.
            Slot slot = go.GetComponent<Slot>() ?? go.AddComponent<Slot>();
            if (go.GetComponent<SlotForChip>() == null)
            {
                go.AddComponent<SlotForChip>();
            }
            if (go.GetComponent<Collider2D>() == null)
            {
                go.AddComponent<BoxCollider2D>();
            }
            slot.x = x;
            slot.y = y;
            allSlots.Add(slot);
            return slot;
        }

        private void FillCell(Slot s, CellData cell)
        {
            // Exactly one occupant is chosen, in this order: ground, mole, box, stone, then a
            // plain chip (with a lock if set). Jelly and water below are added in every case.
            if (!string.IsNullOrEmpty(cell.ground) && cell.ground != LevelData.GROUND_EMPTY)
            {
                Ground ground = ContentAssistant.main.GetItem<Ground>("Ground", s.transform.position);
                ground.Setup(cell.ground);
                s.slotForChip.SetChip(ground.GetChip());
            }
            else if (cell.isMole)
            {
                Mole mole = ContentAssistant.main.GetItem<Mole>("Mole", s.transform.position);
                mole.moleType = cell.moleType;
                s.slotForChip.SetChip(mole.GetChip());
            }
            else if (!string.IsNullOrEmpty(cell.box))
            {
                // A box level of 0 or less becomes 1.
                Box box = AddBlock<Box>(s, "Box", Mathf.Max(1, cell.boxLevel));
                box.color = cell.boxColor;
                box.content = cell.box;
                box.freeMoves = cell.countFreeMoves;
            }
            else if (!string.IsNullOrEmpty(cell.stone) && cell.stone != LevelData.STONE_EMPTY)
            {
                char last = cell.stone[cell.stone.Length - 1];
                // A stone name ending in '3' gives level 3, one ending in '0' gives level 1, and a
                // name with no final digit gives level 2.
                AddBlock<Stone>(s, "Stone", char.IsDigit(last) ? Mathf.Max(1, last - '0') : 2);
            }
            else
            {
                // An explicit cell colour is used even if it completes a line. A drawn colour
                // avoids lines, and ChipSet falls back to any colour when every colour would
                // match.
                int id = cell.color >= 0 && cell.color < Constants.CHIP_COLORS ? cell.color : ChipSet.GetRandomChipId(c => !MakesMatch(s, c));
                GetNewSimpleChip(s, id);
                if (cell.locks > 0)
                {
                    // The lock is added after the chip, so it sits over a chip that is already in
                    // the slot.
                    AddBlock<Lock>(s, "Lock", cell.locks);
                }
            }
            if (cell.ice > 0)
            {
                Jelly jelly = ContentAssistant.main.GetItem<Jelly>("Jelly", s.transform.position);
                jelly.transform.SetParent(s.transform, true);
                jelly.level = cell.ice;
                jelly.slot = s;
                s.jelly = jelly;
            }
            if (cell.isWater)
            {
                Water water = ContentAssistant.main.GetItem<Water>("Water", s.transform.position);
                water.transform.SetParent(s.transform, true);
                water.slot = s;
            }
        }

        /// <summary>True if a chip of that colour here would complete a line of three with the chips left of or below it.</summary>
        private bool MakesMatch(Slot s, int id)
        {
            // Only the left and lower neighbours are checked, because the bottom-up, left-to-right
            // fill has not reached the right or upper ones yet. && binds before ||. For example,
            // if (x-1, y) and (x-2, y) both hold id 2, then colour 2 is rejected.
            return SameId(s.x - 1, s.y, id) && SameId(s.x - 2, s.y, id) || SameId(s.x, s.y - 1, id) && SameId(s.x, s.y - 2, id);
        }

        private bool SameId(int x, int y, int id)
        {
            Slot s = GetSlot(x, y);
            // IsMatchable excludes pieces with lockMatch, pieces off the board and ids outside
            // 0-5, so such chips never count toward a line.
            return s != null && s.GetChip() != null && s.GetChip().id == id && s.GetChip().IsMatchable();
        }

        private T AddBlock<T>(Slot s, string key, int level) where T : Block
        {
            T block = ContentAssistant.main.GetItem<T>(key, s.transform.position);
            // Parenting the block to the slot means ClearField removes it together with the slot.
            block.transform.SetParent(s.transform, true);
            block.level = level;
            block.slot = s;
            s.block = block;
            return block;
        }

        private void CreateGnome(Treasure t)
        {
            // Takes the bounding box of the start cell and every areal cell. For cells spanning x
            // 2..3 and y 4..5, the gnome stands midway between the positions of (2,4) and (3,5).
            int minX = t.x, maxX = t.x, minY = t.y, maxY = t.y;
            if (t.areals != null)
            {
                foreach (Areal a in t.areals)
                {
                    minX = Mathf.Min(minX, a.x);
                    maxX = Mathf.Max(maxX, a.x);
                    minY = Mathf.Min(minY, a.y);
                    maxY = Mathf.Max(maxY, a.y);
                }
            }
            Gnome gnome = ContentAssistant.main.GetItem<Gnome>("Gnome", (SlotPosition(minX, minY) + SlotPosition(maxX, maxY)) / 2f);
            gnome.transform.SetParent(transform, true);
            gnome.startX = minX;
            gnome.endX = maxX;
            gnome.startY = minY;
            gnome.endY = maxY;
        }

        private void CreateRoller(LawnMower m)
        {
            // A roller whose cell has no slot is skipped.
            Slot s = GetSlot(m.xPos, m.yPos);
            if (s == null)
            {
                return;
            }
            Chip old = s.GetChip();
            if (old != null)
            {
                // HideChip removes the chip without its destruction, so nothing is reported to the
                // level logic.
                old.HideChip();
            }
            Roller roller = ContentAssistant.main.GetItem<Roller>("Roller", s.transform.position);
            roller.color = m.color;
            roller.activationCharge = m.charge;
            roller.angle = m.angle;
            s.slotForChip.SetChip(roller.GetChip());
        }

        #endregion

        #region NEW PIECES

        public Chip GetNewSimpleChip(Slot s, int id)
        {
            // id indexes Berry_Pools directly and must be a valid pool index.
            Berry berry = PoolManager.Instance.Berry_Pools[id].GetObject();
            return Place(s, berry.GetChip());
        }

        /// <summary>A bomb of radius kind (0-3) in the slot, replacing what chip was there.</summary>
        public Chip AddPowerup(int x, int y, int kind)
        {
            Slot s = GetSlot(x, y);
            if (s == null)
            {
                return null;
            }
            // kind is clamped, so 7 gives radius kind 3 and -1 gives 0.
            Bomb bomb = PoolManager.Instance.Bomb_Pools[Mathf.Clamp(kind, 0, 3)].GetObject();
            PoolManager.Instance.BombAppearEffect_Pool.GetObject().Spawn(null, s.transform.position);
            return Place(s, bomb.GetChip());
        }

        public void AddPowerupWithDelay(int x, int y, int kind, float delay)
        {
            // The position is looked up only when the delay ends, and the routine stops if this
            // object is destroyed first.
            StartCoroutine(AddPowerupRoutine(x, y, kind, delay));
        }

        private IEnumerator AddPowerupRoutine(int x, int y, int kind, float delay)
        {
            yield return new WaitForSeconds(delay);
            AddPowerup(x, y, kind);
        }

        public Chip AddRainbow(Slot s)
        {
            Rainbow rainbow = PoolManager.Instance.Rainbow_Pool.GetObject();
            return Place(s, rainbow.GetChip());
        }

        public Chip AddFirework(Slot s, int id)
        {
            Firework firework = PoolManager.Instance.Firework_Pool.GetObject();
            firework.Id = id;
            firework.Initialize();
            return Place(s, firework.GetChip());
        }

        public Chip AddCap(Slot s, int moves)
        {
            Cap cap = PoolManager.Instance.Cap_Pool.GetObject();
            // A move count of 0 or less becomes 1.
            cap.MovesCount = Mathf.Max(1, moves);
            cap.Initialize();
            return Place(s, cap.GetChip());
        }

        public Chip AddCrossBomb(Slot s)
        {
            // Unlike the other pieces, a cross bomb comes from ContentAssistant rather than a
            // pool.
            CrossBomb bomb = ContentAssistant.main.GetItem<CrossBomb>("CrossBomb", s.transform.position);
            return Place(s, bomb.GetChip());
        }

        public Chip AddPooled<T>(Slot s, UnityPool<T> pool) where T : ChipBehaviour
        {
            T piece = pool.GetObject();
            return Place(s, piece.GetChip());
        }

        private Chip Place(Slot s, Chip chip)
        {
            Chip old = s.GetChip();
            // The old chip is hidden rather than destroyed, so it plays no effect and counts
            // toward no goal. Placing the same chip again leaves it alone.
            if (old != null && old != chip)
            {
                old.HideChip();
            }
            s.slotForChip.SetChip(chip);
            return chip;
        }

        #endregion

        #region GRAVITY

        /// <summary>One step of falling and refilling; true if any chip moved or appeared.</summary>
        public bool GravityStep()
        {
            // Returns false only when a full pass changed nothing, so repeating the step until it
            // returns false settles the board.
            bool moved = false;
            for (int y = 0; y < fieldHeight; y++)
            {
                for (int x = 0; x < fieldWidth; x++)
                {
                    Slot s = _slots[x, y];
                    // Only empty slots that can hold a chip and are not waiting for one are
                    // filled.
                    if (s == null || s.waitChip || !s.CanHoldChip() || s.GetChip() != null)
                    {
                        continue;
                    }
                    Slot above = s[Side.Top];
                    // A straight fall takes priority over generating a new chip or sliding one in
                    // diagonally.
                    if (CanFall(above))
                    {
                        s.slotForChip.SetChip(above.GetChip());
                        moved = true;
                        continue;
                    }
                    bool sealedAbove = IsSealedAbove(s);
                    // A generator makes a chip only when nothing can come down to it: it is at the
                    // top of its column or the column above is sealed.
                    if (s.generator && (above == null || sealedAbove))
                    {
                        if (SessionAssistant.logic != null)
                        {
                            SessionAssistant.logic.FillGenerator(s);
                        }
                        else
                        {
                            GetNewSimpleChip(s, ChipSet.GetRandomChipId());
                        }
                        moved = true;
                        continue;
                    }
                    // If the column above is open, a chip will come straight down, so the slot
                    // does not take one from the side.
                    if (!sealedAbove)
                    {
                        continue;
                    }
                    foreach (int dx in new[] { -1, 1 })
                    {
                        // The left side is tried before the right. A chip moves diagonally only if
                        // the slot under its source cannot take it, so a chip never skips a
                        // straight fall.
                        Slot from = GetSlot(x + dx, y + 1);
                        Slot under = GetSlot(x + dx, y);
                        if (CanFall(from) && (under == null || !under.CanHoldChip() || under.GetChip() != null))
                        {
                            s.slotForChip.SetChip(from.GetChip());
                            moved = true;
                            break;
                        }
                    }
                }
            }
            return moved;
        }

        private static bool CanFall(Slot s)
        {
            // A slot that is waiting, locked or blocked cannot give its chip. Neither can a chip
            // that is gravity-locked, being destroyed or playing its match.
            if (s == null || s.waitChip || s.IsLocked())
            {
                return false;
            }
            Chip c = s.GetChip();
            if (c == null || c.lockGravity || c.destroing)
            {
                return false;
            }
            ChipBehaviour b = c.behaviour;
            return b == null || !b.matching;
        }

        /// <summary>No chip can come down the column to this slot: a block, a fixed chip or the top stands in the way first.</summary>
        private static bool IsSealedAbove(Slot s)
        {
            // Walks up the column. Empty, unlocked slots do not seal it, and the first lock or
            // gravity-locked chip does.
            Slot t = s[Side.Top];
            while (t != null)
            {
                if (t.IsLocked())
                {
                    return true;
                }
                Chip c = t.GetChip();
                if (c != null && c.lockGravity)
                {
                    return true;
                }
                // A generator higher up will feed the column, so it is open.
                if (t.generator)
                {
                    return false;
                }
                t = t[Side.Top];
            }
            // Reaching the top without meeting a generator seals the column unless the slot itself
            // is a generator.
            return !s.generator;
        }

        #endregion
    }
}
