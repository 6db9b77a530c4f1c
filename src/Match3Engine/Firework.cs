/*
 * Implements a firework chip. When it is destroyed, it launches three rockets at slots chosen to
 * serve the level's goals and explodes each slot as its rocket lands. Targets are picked in
 * priority order: jelly inside gnomes, grounds holding jewels, flowerbeds, bottles, then
 * collect-goal blocks and chips, topped up with random occupied slots. A list of claimed slots,
 * shared by all fireworks of the same type through SessionAssistant.GetSelectedSlots, keeps
 * fireworks that fire at the same time from picking the same slot. Claims are released once the
 * rockets have landed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
  public class Firework : ChipBehaviour
  {
    /// <summary>
    /// Copied to chip.id in Initialize, selects the sprite when in range, and sets the colour of
    /// the rocket debris.
    /// </summary>
    public int Id;
    public SpriteRenderer Sr;
    public Sprite[] sprites;
    public Transform RocketStart;
    private Chip chip;

    void Awake()
    {
      if (!Sr)
      {
        Sr = GetComponentInChildren<SpriteRenderer>();
      }
      chip = GetComponent<Chip>();
      chip.chipType = "Firework";
    }

    void OnDestroy()
    {
      matching = false;
      FieldAssistant.main.RemoveCachedItem(this);
    }

    /// <summary>
    /// Must run after Id is set; the sprite is left unchanged when Id is outside the sprite array.
    /// </summary>
    public void Initialize()
    {
      chip.id = Id;
      if (Id < sprites.Length)
      {
        Sr.sprite = sprites[Id];
      }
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

      chip.lockReplace = true;
      chip.animation.Play("FadeIn");
      chip.animation.PlayQueued("Idle");

      FieldAssistant.main.CacheItem(this);
    }

    public override Chip GetChip()
    {
      return chip;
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

      chip.collapseToPowerup = false;
      matching = true;

      var anim = GetComponent<Animation>();

      chip.animation.Play("Destroy");
      MonoSingleton<PoolManager>.Instance.FireworkCrushEffect_Pool.GetObject().Spawn(null, transform.position);
      AudioAssistant.ShotForced(Constants.BombCrushSounds[1], 0.1f);

      // Rockets launch 0.5 s into the destroy animation; the chip leaves its slot only after they
      // land, then despawn waits for the animation to finish.
      yield return new WaitForSeconds(0.5f);

      yield return StartCoroutine(TaskChipsDestroyRoutine(3));

      matching = false;
      chip.ParentRemove();

      yield return new WaitWhile(() => anim.isPlaying);

      Despawn();
    }

    /// <summary>
    /// Fills destSlots up to pointsCount in stages, each asking Utils.GetRandomElements only for
    /// the remaining count. For example, with pointsCount 3, if the gnome stage yields one slot,
    /// the ground stage asks for two.
    /// </summary>
    protected IEnumerator TaskChipsDestroyRoutine(int pointsCount)
    {
      List<Slot> destSlots = new List<Slot>();

      // The shared list is keyed by the concrete type; slots added here stay visible to other
      // fireworks until the final loop removes them.
      List<Slot> globalSelectedSlots = SessionAssistant.GetSelectedSlots(GetType());

      if (destSlots.Count < pointsCount)
      {
        // jelly on gnomes
        var gnomes = FieldAssistant.main.GetCachedItems(typeof(Gnome));
        if (gnomes != null && gnomes.Count > 0)
        {
          List<Slot> jellyOnGnomes = new List<Slot>();
          foreach (Gnome gnome in gnomes)
          {
            for (int x = gnome.startX; x <= gnome.endX; x++)
            {
              for (int y = gnome.startY; y <= gnome.endY; y++)
              {
                var s = FieldAssistant.main.GetSlot(x, y);

                // A slot inside a gnome's rectangle is skipped if it is missing, has no jelly,
                // holds a firework or is already claimed.
                if (!s || !s.GetJelly() || (s.GetChip() && s.GetChip().chipType == "Firework") || globalSelectedSlots.Contains(s))
                  continue;

                jellyOnGnomes.Add(s);
              }
            }
          }

          if (jellyOnGnomes.Count > 0)
          {
            var randJellySlots = Utils.GetRandomElements<Slot>(jellyOnGnomes, x => true, pointsCount - destSlots.Count);

            destSlots.AddRange(randJellySlots);
            globalSelectedSlots.AddRange(randJellySlots);
          }
        }
      }

      if (destSlots.Count < pointsCount)
      {
        // grounds with jewels
        var grounds = FieldAssistant.main.GetCachedItems(typeof(Ground));
        if (grounds != null && grounds.Count > 0)
        {
          List<Slot> groundWithJewels = new List<Slot>();
          foreach (Ground ground in grounds)
          {
            // A ground qualifies only if it still holds jewels, sits in a slot and that slot is
            // unclaimed.
            if (ground.Jewels > 0 &&
              ground.GetChip().parentSlot &&
              !globalSelectedSlots.Contains(ground.GetChip().parentSlot.slot))
            {
              groundWithJewels.Add(ground.GetChip().parentSlot.slot);
            }
          }

          if (groundWithJewels.Count > 0)
          {
            var randGroundSlots = Utils.GetRandomElements<Slot>(groundWithJewels, x => true, pointsCount - destSlots.Count);

            destSlots.AddRange(randGroundSlots);
            globalSelectedSlots.AddRange(randGroundSlots);
          }
        }
      }

      if (destSlots.Count < pointsCount)
      {
        // any flowerbeds
        var flowerbeds = FieldAssistant.main.GetCachedItems(typeof(Flowerbed));
        if (flowerbeds != null && flowerbeds.Count > 0)
        {
          List<Slot> flowerbedSlots = new List<Slot>();
          foreach (Flowerbed f in flowerbeds)
          {
            if (!globalSelectedSlots.Contains(f.slot))
            {
              flowerbedSlots.Add(f.slot);
            }
          }

          var randFlowerbedSlots = Utils.GetRandomElements<Slot>(flowerbedSlots, x => true, pointsCount - destSlots.Count);

          destSlots.AddRange(randFlowerbedSlots);
          globalSelectedSlots.AddRange(randFlowerbedSlots);
        }
      }

      if (destSlots.Count < pointsCount)
      {
        // any bottles
        var bottles = FieldAssistant.main.GetCachedItems(typeof(Bottle));
        if (bottles != null && bottles.Count > 0)
        {
          List<Slot> bottleSlots = new List<Slot>();
          foreach (Bottle f in bottles)
          {
            if (!globalSelectedSlots.Contains(f.slot))
            {
              bottleSlots.Add(f.slot);
            }
          }

          var randBottleSlots = Utils.GetRandomElements<Slot>(bottleSlots, x => true, pointsCount - destSlots.Count);

          destSlots.AddRange(randBottleSlots);
          globalSelectedSlots.AddRange(randBottleSlots);
        }
      }

      if (destSlots.Count < pointsCount)
      {
        // Collect goals are read from the level logic as CollectLevelLogic.
        var collecting = (SessionAssistant.logic as CollectLevelLogic).Collecting;
        List<Slot> collectChipSlots = new List<Slot>();
        List<Slot> lockedCollectChipSlots = new List<Slot>();

        foreach (var c in collecting)
        {
          // Goal id 17 adds random blocks with color >= 0 that are not persistant to the locked
          // list, which is drawn from before plain chips.
          if (c.id == Constants.COLLECT_BLOCK_ID)
          {
            // block requirement
            var randBlocks = Utils.GetRandomElements(new List<Slot>(FieldAssistant.main.allSlots), x => x.GetBlock() && x.GetBlock().color >= 0 && !x.GetBlock().persistant && !globalSelectedSlots.Contains(x), pointsCount - destSlots.Count);
            if (randBlocks != null)
            {
              lockedCollectChipSlots.AddRange(randBlocks);
            }
          }

          // Goals with ids above 6 only go through the block check; chips are scanned only for ids
          // up to 6.
          if (c.id > 6)
            continue;

          foreach (var chip in FieldAssistant.main.allChips)
          {
            if (chip.id == c.id &&
              !chip.destroing &&
              chip.parentSlot != null &&
              !globalSelectedSlots.Contains(chip.parentSlot.slot))
            {
              // Chips that cannot be destroyed yet go to the locked list, which is drawn from
              // first.
              if (chip.lockDestroy)
              {
                lockedCollectChipSlots.Add(chip.parentSlot.slot);
              }
              else
              {
                collectChipSlots.Add(chip.parentSlot.slot);
              }
            }
          }
        }

        if (lockedCollectChipSlots.Count > 0)
        {
          var randChipSlots = Utils.GetRandomElements<Slot>(lockedCollectChipSlots, x => true, pointsCount - destSlots.Count);

          destSlots.AddRange(randChipSlots);
          globalSelectedSlots.AddRange(randChipSlots);
        }

        if (destSlots.Count < pointsCount && collectChipSlots.Count > 0)
        {
          var randChipSlots = Utils.GetRandomElements<Slot>(collectChipSlots, x => true, pointsCount - destSlots.Count);

          destSlots.AddRange(randChipSlots);
          globalSelectedSlots.AddRange(randChipSlots);
        }
      }

      // random
      if (destSlots.Count < pointsCount)
      {
        // Remaining targets are random slots holding a chip or block that are not claimed; each
        // is claimed as it is picked, and the picking stops when no such slot is left.
        for(int i = destSlots.Count; i < pointsCount; i++)
        {
          var slot = FieldAssistant.main.GetRandomSlot(x => (x.GetChip() || x.GetBlock()) &&
          !globalSelectedSlots.Contains(x), x => true);
          if (slot == null) break;
          destSlots.Add(slot);
          globalSelectedSlots.Add(slot);
        }
      }

      // Stays at 0.1 s if there are no targets; otherwise it holds the last rocket's flight time.
      float animDuration = 0.1f;
      foreach (var s in destSlots)
      {
        var debris = MonoSingleton<PoolManager>.Instance.FireworkDebrisEffect_Pool.GetObject().Spawn(null, RocketStart.transform.position);
        debris.GetComponent<IPainter>().SetColor(Id);
        animDuration = debris.GetComponent<FlyAnimation>().FlyTo(s.transform.position, 1f, 1f);
        // Each slot explodes when its rocket arrives, and the sound plays 0.1 s before that.
        s.Invoke("ProcessExplode", animDuration);
        AudioAssistant.ShotForced(Constants.BombCrushSounds[0], animDuration - 0.1f);
      }

      // Waits for the last rocket's flight time; every rocket gets the same FlyTo arguments.
      yield return new WaitForSeconds(animDuration);

      // Releases this firework's claims so later fireworks can target these slots again.
      foreach (var s in destSlots)
      {
        globalSelectedSlots.Remove(s);
      }
    }
  }
}
