/*
 * Implements an area bomb chip. When it is cleared, it explodes the slots around it in a pattern
 * chosen by its radius. Bombs are pooled: leaving the pool records a birth counter, plays the
 * appear animation and adds the bomb to the field's bomb list, and entering the pool resets
 * radius, energy and any explosion override and removes it again. Clearing runs a coroutine that
 * plays effects and explodes the bomb's own slot, then explodes each offset slot after a
 * distance-based delay. It then reports a collect item and energy to the level logic, holds the
 * affected slots for 0.35 s and despawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
  public class Bomb : ChipBehaviour
  {
    /// <summary>
    /// Hook that can replace the area explosion: if it returns true, the offset loop and the screen
    /// shake are skipped, but collection and energy still run.
    /// </summary>
    public delegate bool ExplosionModifier(Bomb bomb, int x, int y);

    public ExplosionModifier ExplosionMod;

    /// <summary>
    /// Index into explosionMap. Awake clamps it to 0..3, and it is restored from _initRadius when
    /// the bomb goes back to the pool.
    /// </summary>
    [Range(0, 3)] public int Radius;

    public SpriteRenderer Sr;
    public Sprite[] locksSprites;
    public Sprite[] sprites;

    /// <summary>
    /// One table of (dx, dy) offsets per radius, each containing every offset of the one before it;
    /// radius 0 hits only the four orthogonal neighbours. The bomb's own slot is not listed because
    /// it is exploded separately.
    /// </summary>
    internal static int[][,] explosionMap = new[]
    {
      new [,]
      {
        {0, 1}, {0, -1}, {1, 0}, {-1, 0}
      },
      new [,]
      {
        {0, 1}, {0, -1}, {1, 0}, {-1, 0}, {-1, -1}, {1, -1}, {-1, 1}, {1, 1}, {-1, -2}, {0, -2}, {1, -2}, {2, -1}, {2, 0}, {2, 1}, {1, 2}, {0, 2}, {-1, 2}, {-2, 1}, {-2, 0}, {-2, -1}
      },
      new [,]
      {
        { 0, 1 }, { 0, -1 }, { 1, 0 }, { -1, 0 }, { -1, -1 }, { 1, -1 }, { -1, 1 }, { 1, 1 }, { -1, -2 }, { 0, -2 }, { 1, -2 }, { 2, -1 }, { 2, 0 }, { 2, 1 }, { 1, 2 }, { 0, 2 }, { -1, 2 }, { -2, 1 }, { -2, 0 }, { -2, -1 }, { -2, -2 }, { 2, -2 }, { 2, 2 }, { -2, 2 }, { -1, -3 }, { 0, -3 }, { 1, -3 }, { 3, -1 }, { 3, 0 }, { 3, 1 }, { 1, 3 }, { 0, 3 }, { -1, 3 }, { -3, 1 }, { -3, 0 }, { -3, -1 }
      },
      new [,]
      {
        { 0, 1 }, { 0, -1 }, { 1, 0 }, { -1, 0 }, { -1, -1 }, { 1, -1 }, { -1, 1 }, { 1, 1 }, { -1, -2 }, { 0, -2 }, { 1, -2 }, { 2, -1 }, { 2, 0 }, { 2, 1 }, { 1, 2 }, { 0, 2 }, { -1, 2 }, { -2, 1 }, { -2, 0 }, { -2, -1 }, { -2, -2 }, { 2, -2 }, { 2, 2 }, { -2, 2 }, { -1, -3 }, { 0, -3 }, { 1, -3 }, { 3, -1 }, { 3, 0 }, { 3, 1 }, { 1, 3 }, { 0, 3 }, { -1, 3 }, { -3, 1 }, { -3, 0 }, { -3, -1 }, { -3, -2 }, { -3, -3 }, { -2, -3 }, { 2, -3 }, { 3, -3 }, { 3, -2 }, { 3, 2 }, { 3, 3 }, { 2, 3 }, { -2, 3 }, { -3, 3 }, { -3, 2 }, { -2, -4 }, { -1, -4 }, { 0, -4 }, { 1, -4 }, { 2, -4 }, { 4, -2 }, { 4, -1 }, { 4, 0 }, { 4, 1 }, { 4, 2 }, { 2, 4 }, { 1, 4 }, { 0, 4 }, { -1, 4 }, { -2, 4 }, { -4, 2 }, { -4, 1 }, { -4, 0 }, { -4, -1 }, { -4, -2 }
      }
    };
      
    /// <summary>
    /// Offset tables of the same kind with long straight arms added: the first extends the radius 1
    /// area with a horizontal line out to 12 on each side, and the second extends the radius 2 area
    /// with both horizontal and vertical lines.
    /// </summary>
    internal static int[][,] mixExplosionMap = new[]
    {
      new [,]
      {
        { 0, 1 }, { 0, -1 }, { 1, 0 }, { -1, 0 }, { -1, -1 }, { 1, -1 }, { -1, 1 }, { 1, 1 }, { -1, -2 }, { 0, -2 }, { 1, -2 }, { 2, -1 }, { 2, 0 }, { 2, 1 }, { 1, 2 }, { 0, 2 }, { -1, 2 }, { -2, 1 }, { -2, 0 }, { -2, -1 }, { 3, 0 }, { 4, 0 }, { 5, 0 }, { 6, 0 }, { 7, 0 }, { 8, 0 }, { 9, 0 }, { 10, 0 }, { 11, 0 }, { 12, 0 }, { -3, 0 }, { -4, 0 }, { -5, 0 }, { -6, 0 }, { -7, 0 }, { -8, 0 }, { -9, 0 }, { -10, 0 }, { -11, 0 }, { -12, 0 }
      },
      new [,]
      {
        { 0, 1 }, { 0, -1 }, { 1, 0 }, { -1, 0 }, { -1, -1 }, { 1, -1 }, { -1, 1 }, { 1, 1 }, { -1, -2 }, { 0, -2 }, { 1, -2 }, { 2, -1 }, { 2, 0 }, { 2, 1 }, { 1, 2 }, { 0, 2 }, { -1, 2 }, { -2, 1 }, { -2, 0 }, { -2, -1 }, { -2, -2 }, { 2, -2 }, { 2, 2 }, { -2, 2 }, { -1, -3 }, { 0, -3 }, { 1, -3 }, { 3, -1 }, { 3, 0 }, { 3, 1 }, { 1, 3 }, { 0, 3 }, { -1, 3 }, { -3, 1 }, { -3, 0 }, { -3, -1 }, { 4, 0 }, { 5, 0 }, { 6, 0 }, { 7, 0 }, { 8, 0 }, { 9, 0 }, { 10, 0 }, { 11, 0 }, { 12, 0 }, { -4, 0 }, { -5, 0 }, { -6, 0 }, { -7, 0 }, { -8, 0 }, { -9, 0 }, { -10, 0 }, { -11, 0 }, { -12, 0 }, { 0, 4 }, { 0, 5 }, { 0, 6 }, { 0, 7 }, { 0, 8 }, { 0, 9 }, { 0, 10 }, { 0, 11 }, { 0, 12 }, { 0, -4 }, { 0, -5 }, { 0, -6 }, { 0, -7 }, { 0, -8 }, { 0, -9 }, { 0, -10 }, { 0, -11 }, { 0, -12 }
      }
    };

    private Chip _chip;

    /// <summary>
    /// Value of SessionAssistant.EventCount when the bomb left the pool; DestroyChipFunction
    /// compares the counter against it.
    /// </summary>
    private int _birth;
    private int _initRadius;
    /// <summary>
    /// Amount passed to CollectEnergy when the bomb explodes; reset from _initEnergy on pool entry.
    /// </summary>
    public int Energy = 2;
    private int _initEnergy = 2;

    void Awake()
    {
      if (!Sr)
      {
        Sr = GetComponentInChildren<SpriteRenderer>();
      }
      _chip = GetComponent<Chip>();

      _chip.powerup = Chip.PowerupType.Bomb;

      // The clamp keeps Radius a valid index into the four explosion tables and the effect pools.
      Radius = Mathf.Clamp(Radius, 0, 3);
      _initRadius = Radius;

      _initEnergy = Energy;
    }

    private void OnDestroy()
    {
      matching = false;

      FieldAssistant.main.allBombs.Remove(this);
    }

    /// <summary>
    /// Stops any running destruction coroutine and restores the inspector values, so a reused bomb
    /// does not keep a radius, energy or override from its previous use.
    /// </summary>
    public override void OnPoolEnter()
    {
      base.OnPoolEnter();

      StopAllCoroutines();

      matching = false;
      Radius = _initRadius;
      Energy = _initEnergy;
      ExplosionMod = null;
      _chip.animation.Stop();
      
      FieldAssistant.main.allBombs.Remove(this);
    }

    public override void OnPoolExit()
    {
      base.OnPoolExit();

      _birth = SessionAssistant.EventCount;

      _chip.animation.Play("Appear");
      _chip.animation.PlayQueued("Idle");
      _chip.lockMatch = true;
      _chip.lockReplace = true;
      
      FieldAssistant.main.allBombs.Add(this);
    }

    public override Chip GetChip()
    {
      return _chip;
    }

    /// <summary>
    /// Unlocks destruction, then starts the explosion coroutine.
    /// </summary>
    void ClearChipFunction()
    {
      _chip.lockDestroy = false;
      StartCoroutine(DestroyChipFunction());
    }

    IEnumerator DestroyChipFunction()
    {
      // If the counter has not moved since the bomb left the pool, destruction is cancelled and
      // destroing is reset, so the bomb stays on the board.
      if (_birth == SessionAssistant.EventCount)
      {
        _chip.destroing = false;
        yield break;
      }

      if (_chip.parentSlot == null)
      {
        Debug.LogError("[Bomb.DestroyChipFunction] Bomb not in slot");
        matching = false;
        _chip.destroing = false;
        yield break;
      }

      matching = true;
      _chip.animation.Play("Destroy");
      // The sound index is capped at 3, and the effect pools are only used for Radius up to 3,
      // matching the four-entry tables.
      AudioAssistant.Shot(Constants.BombCrushSounds[Mathf.Min(3, Radius)]);
      if (Radius <= 3)
      {
        MonoSingleton<PoolManager>.Instance.BombCrushEffect_Pools[Radius].GetObject()
          .Spawn(null, transform.position);
        MonoSingleton<PoolManager>.Instance.BombBlotEffect_Pools[Radius].GetObject().Spawn(null, transform.position);
      }

      var parentSlot = _chip.parentSlot.slot;
      var sx = parentSlot.x;
      var sy = parentSlot.y;

      // The bomb is detached before its own slot is exploded, so the centre blast acts on a slot
      // without the bomb in it.
      _chip.ParentRemove();
      parentSlot.ProcessExplode();
      // The centre slot and every hit slot are held with waitChip until 0.35 s later.
      parentSlot.waitChip = true;
      var map = explosionMap[Radius];
      List<Slot> slotList = new List<Slot>();

      if (ExplosionMod == null || !ExplosionMod(this, sx, sy))
      {
        for (var i = 0; i < map.GetLength(0); i++)
        {
          var s = FieldAssistant.main.GetSlot(sx + map[i, 0], sy + map[i, 1]);

          if (s != null)
          {
            // Example: Radius 1 with a slot at offset (2, 1) gives distance √5 ≈ 2.236 and delay
            // 0.01 + 2.236 / 2 × 0.15 ≈ 0.178 s, so the blast spreads outward.
            var distance = Mathf.Sqrt(Mathf.Pow(sx - s.x, 2) + Mathf.Pow(sy - s.y, 2));
            var delay = 0.01f + distance / (Radius + 1) * 0.15f;
            s.Invoke("ProcessExplode", delay);
            s.waitChip = true;
            slotList.Add(s);
          }
        }

        // The shake size grows with radius: radius 0 gives 2.7 and radius 3 gives 5.4.
        AnimationAssistant.main.Explode(transform.position, (3 + Radius) * 0.9f, 15f,0.2f);
      }

      // The collect id is 21 + Radius, so radius 2 reports 23; objGenerator spawns the collect
      // visual at (0, -100, 0).
      SessionAssistant.logic.Collect(new CollectItemData
      {
        id = 21 + Radius, item = transform, bornPos = transform.position,
        objGenerator = () => MonoSingleton<PoolManager>.Instance.BombCollect_Pool.GetObject().Spawn(null, Vector3.down * 100).gameObject,
      });
      SessionAssistant.logic.CollectEnergy(Energy, this);

      yield return new WaitForSeconds(0.35f);
      parentSlot.waitChip = false;

      foreach (var s in slotList)
      {
        s.waitChip = false;
      }

      matching = false;
      Despawn();
    }
  }
}
