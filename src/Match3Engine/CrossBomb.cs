/*
 * Implements a line bomb. When it is destroyed, it explodes its own slot and then every slot in
 * its row, its column or both, depending on the horizontal and vertical flags. Unlike the pooled
 * pieces, it adds itself to the item cache in Awake, is removed with Destroy and removes itself
 * from the cache in OnDestroy. color only selects a sprite when it falls within the sprite array.
 */
using System.Collections;
using UnityEngine;

namespace Match3Engine
{
  public class CrossBomb : ChipBehaviour
  {
    public bool horizontal;
    public bool vertical;
    public int color;
    public int energy = 2;
    public SpriteRenderer sr;
    public Sprite[] sprites;

    private Chip chip;

    private int birth;

    void Awake()
    {
      FieldAssistant.main.CacheItem(this);
      if (!sr)
      {
        sr = GetComponentInChildren<SpriteRenderer>();
      }
      chip = GetComponent<Chip>();

      chip.lockMatch = true;
      chip.lockReplace = true;

      chip.powerup = Chip.PowerupType.CrossBomb;

      // Destruction requested while the event counter still equals this value is cancelled in
      // DestroyChipFunction.
      birth = SessionAssistant.EventCount;

      AudioAssistant.Shot("CreateBomb");

      if (sprites.Length > 0 && color < sprites.Length)
      {
        sr.sprite = sprites[color];
      }
    }

    void OnDestroy()
    {
      matching = false;
      FieldAssistant.main.RemoveCachedItem(this);
    }
    
    void Start()
    {
      if (GetComponent<Animation>())
      {
        GetComponent<Animation>().PlayQueued("BombIdle");
      }
    }

    public override Chip GetChip()
    {
      return chip;
    }

    IEnumerator DestroyChipFunction()
    {
      if (birth == SessionAssistant.EventCount)
      {
        chip.destroing = false;
        yield break;
      }

      if (chip.parentSlot == null)
      {
        Debug.LogError("[Bomb.DestroyChipFunction] Bomb not in slot");
        matching = false;
        chip.destroing = false;
        yield break;
      }

      matching = true;

      chip.animation.Play("Destroy");
      AudioAssistant.Shot(Constants.BombCrushSounds[0]);
      MonoSingleton<PoolManager>.Instance.BombCrushEffect_Pools[1].GetObject()
        .Spawn(null, transform.position);
      MonoSingleton<PoolManager>.Instance.BombBlotEffect_Pools[1].GetObject().Spawn(null, transform.position);

      var sx = chip.parentSlot.slot.x;
      var sy = chip.parentSlot.slot.y;

      chip.ParentRemove();
      FieldAssistant.main.GetSlot(sx, sy).ProcessExplode();

      // One frame passes after the centre slot explodes before any line explosions are scheduled.
      yield return new WaitForEndOfFrame();

      // Base delay for every line slot; distance then adds at most 0.2 s.
      var explosionDelay = 0.5f;

      if (horizontal)
      {
        var w = FieldAssistant.fieldWidth;

        for (var i = 0; i < w; i++)
        {
          // The horizontal pass skips the bomb's own column because that slot was already
          // exploded.
          if (i == sx) continue;

          var s = FieldAssistant.main.GetSlot(i, sy);

          if (s != null)
          {
            // Example: on a field 9 wide, a slot 4 columns away explodes after 0.5 + 4 / 9 × 0.2 ≈
            // 0.589 s.
            var distance = Mathf.Abs(sx - s.x);
            var delay = explosionDelay + (float)distance / w * 0.2f;
            s.Invoke("ProcessExplode", delay);
          }
        }
      }

      if (vertical)
      {
        var h = FieldAssistant.fieldHeight;

        for (var i = 0; i < h; i++)
        {
          if (i == sy) continue;
          var s = FieldAssistant.main.GetSlot(sx, i);

          if (s != null)
          {
            var distance = Mathf.Abs(sy - s.y);
            var delay = explosionDelay + (float)distance / h * 0.2f;
            s.Invoke("ProcessExplode", delay);
          }
        }
      }

      // The shake size is 0.4 times the larger field dimension, so a 9 × 10 field gives 4.
      AnimationAssistant.main.Explode(transform.position, Mathf.Max(FieldAssistant.fieldWidth, FieldAssistant.fieldHeight) * 0.4f, 15f, 0.2f);
      SessionAssistant.logic.CollectEnergy(energy, this);

      yield return new WaitForSeconds(0.35f);

      matching = false;
      Destroy(gameObject);
    }
  }
}
