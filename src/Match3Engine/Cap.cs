/*
 * Implements a bonus chip that cannot be matched, swapped or replaced but can be broken, and that
 * grants MovesCount extra moves when it is destroyed. It adds itself to the field's item cache
 * when it leaves the pool and removes itself on pool entry or destruction. Initialize must run
 * after MovesCount is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
  public class Cap : ChipBehaviour
  {
    public SpriteRenderer Sr;
    public int LockPower;
    public int MovesCount;
    public Sprite[] sprites;

    private Chip chip;

    void Awake()
    {
      if (!Sr)
      {
        Sr = GetComponentInChildren<SpriteRenderer>();
      }
      chip = GetComponent<Chip>();
      chip.chipType = "FM";
    }

    void OnDestroy()
    {
      matching = false;
      FieldAssistant.main.RemoveCachedItem(this);
    }

    public override void OnPoolEnter()
    {
      base.OnPoolEnter();

      matching = false;
      chip.animation.Stop();
      StopAllCoroutines();
      FieldAssistant.main.RemoveCachedItem(this);
    }

    public override void OnPoolExit()
    {
      base.OnPoolExit();

      chip.lockMatch = true;
      chip.lockSwap = true;
      chip.lockReplace = true;
      chip.friable = true;
      chip.bonus = true;

      FieldAssistant.main.CacheItem(this);
    }

    public override Chip GetChip()
    {
      return chip;
    }

    public void Initialize()
    {
      // The sprite is sprites[MovesCount - 1], so MovesCount must be between 1 and sprites.Length;
      // a value of 2 shows sprites[1].
      Sr.sprite = sprites[MovesCount - 1];
    }

    void ClearChipFunction()
    {
      chip.lockDestroy = false;
      StartCoroutine(DestroyChipFunction());
    }

    IEnumerator DestroyChipFunction()
    {
      if (chip.lockDestroy)
      {
        chip.destroing = false;
        yield break;
      }

      matching = true;
      
      var anim = GetComponent<Animation>();

      chip.animation.Play("Destroy");
      AudioAssistant.Shot("ChipCrush");

      // The extra moves are granted 0.1 s into the destroy animation, before the chip leaves its
      // slot; despawn then waits until the animation stops.
      yield return new WaitForSeconds(0.1f);

      SessionAssistant.logic.ApplyGoods(new ExtraMoves() { Count = MovesCount });

      matching = false;
      chip.ParentRemove();

      yield return new WaitWhile(() => anim.isPlaying);

      Despawn();
    }
  }
}
