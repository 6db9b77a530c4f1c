/*
 * Provides the shared machinery for per-level board tutorials. A level-number table of factories
 * adds the matching subclass to a GameObject, StartTutor schedules tutorial keys, and subclass
 * coroutines build each step from FUEStepFieldState assets. Helpers create a fading, shrinking
 * mask over a cell, slide a hint popup in and out, place an arrow between two screen points, and
 * wait for a tap, a swap or a timeout. The current mask, popup and every instantiated prefab are
 * kept in fields so OnDestroy can remove whatever an interrupted routine left on screen. Slot
 * colliders are switched off and back on around each step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Collections;

namespace Match3Engine
{
    public class FUEController : MonoBehaviour
    {
        /// <summary>
        /// Factory that adds TimeLevelFUEController to the given GameObject and returns it; it is
        /// kept outside the level-number table.
        /// </summary>
        static public Func<GameObject, FUEController> timeLevelFUE = (go) => { return go.AddComponent<TimeLevelFUEController>(); };

        /// <summary>
        /// Maps a level number to a factory that adds that level's subclass to a GameObject.
        /// StartTutor also checks these keys, so a level's own tutorial key is scheduled there only
        /// if the level is listed here.
        /// </summary>
        static public Dictionary<int, Func<GameObject, FUEController>> fues = new Dictionary<int, Func<GameObject, FUEController>>() {
            { 1, (go) => { return go.AddComponent<Level1FUEController>(); } },
            { 2, (go) => { return go.AddComponent<Level2FUEController>(); } },
            { 3, (go) => { return go.AddComponent<Level3FUEController>(); } },
            { 4, (go) => { return go.AddComponent<Level4FUEController>(); } },
            { 5, (go) => { return go.AddComponent<Level5FUEController>(); } },
            { 7, (go) => { return go.AddComponent<Level7FUEController>(); } },
            { 9, (go) => { return go.AddComponent<Level9FUEController>(); } },
            { 11, (go) => { return go.AddComponent<Level11FUEController>(); } },
            { 18, (go) => { return go.AddComponent<Level18FUEController>(); } },
            { 26, (go) => { return go.AddComponent<Level26FUEController>(); } },
            { 29, (go) => { return go.AddComponent<Level29FUEController>(); } },
            { 31, (go) => { return go.AddComponent<Level31FUEController>(); } },
            { 41, (go) => { return go.AddComponent<Level41FUEController>(); } },
            { 51, (go) => { return go.AddComponent<Level51FUEController>(); } },
            { 71, (go) => { return go.AddComponent<Level71FUEController>(); } },
            { 81, (go) => { return go.AddComponent<Level81FUEController>(); } },
            { 95, (go) => { return go.AddComponent<Level95FUEController>(); } },
            { 101, (go) => { return go.AddComponent<Level101FUEController>(); } },
            { 161, (go) => { return go.AddComponent<Level161FUEController>(); } },
            { 190, (go) => { return go.AddComponent<Level190FUEController>(); } },
            { 221, (go) => { return go.AddComponent<Level221FUEController>(); } },
            { 237, (go) => { return go.AddComponent<Level237FUEController>(); } },
            { 285, (go) => { return go.AddComponent<Level285FUEController>(); } },
            { 508, (go) => { return go.AddComponent<Level508FUEController>(); } },
            { 557, (go) => { return go.AddComponent<Level557FUEController>(); } }
        };

        public int levelNum = 0;
        public static FUEController fueInProgress = null;

        private UIBaseWindow _currPopup = null;
        /// <summary>
        /// _currPopup and _currMask hold the step now on screen. HideMask clears _currMask so
        /// OnDestroy does not destroy a mask that is already queued for destruction.
        /// </summary>
        private UIImageMaskController _currMask = null;
        /// <summary>
        /// Every object FindPrefabAndInstantiate created, such as arrows. The list is created on
        /// first use and emptied of live objects in OnDestroy.
        /// </summary>
        private List<GameObject> _createdObjects = null;

        const string DATA_FOLDER = "UI/Match3/FUE/";
        /// <summary>
        /// Reference slot size in screen pixels that CalcScaleForSlot divides by to get a scale
        /// factor.
        /// </summary>
        const float SLOT_IMG_REF_SIZE = 90.0f;

        /// <summary>
        /// Tears down whatever a tutorial routine left behind if the component goes away mid-step.
        /// Entries may already be destroyed, for example an arrow a routine removed, and Unity's
        /// overloaded null check treats those as null so they are skipped.
        /// </summary>
        private void OnDestroy()
        {
            if (_currPopup != null)
                _currPopup.CloseWindow();
            if (_currMask != null)
                Destroy(_currMask.gameObject);
            if (_createdObjects != null)
            {
                foreach(var go in _createdObjects)
                {
                    if (go != null)
                        Destroy(go);
                }
            }
        }

        /// <summary>
        /// Schedules both base keys when either is missing, and in that same pass the current
        /// level's key if the level is listed in fues. Once both base keys exist nothing is
        /// scheduled here, so later level keys come only from each tutorial scheduling the next one
        /// when it finishes. Subclasses call this first and start their routine only if their own
        /// key is scheduled.
        /// </summary>
        public virtual void StartTutor()
        {
            bool fue1Scheduled = MonoSingleton<GameController>.Instance.FUE.IsFUEScheduled("match3_fue");
            bool fue2Scheduled = MonoSingleton<GameController>.Instance.FUE.IsFUEScheduled("match3_fue_v2");
            if (!fue1Scheduled || !fue2Scheduled)
            {
                if (!fue1Scheduled)
                    MonoSingleton<GameController>.Instance.FUE.ScheduleFUE("match3_fue");
                if (!fue2Scheduled)
                    MonoSingleton<GameController>.Instance.FUE.ScheduleFUE("match3_fue_v2");
                var level = MonoSingleton<GameController>.Instance.GetMatch3Level();
                if (FUEController.fues.ContainsKey(level))
                    MonoSingleton<GameController>.Instance.FUE.ScheduleFUE(string.Format("match3_fue_level{0}", level));
            }
        }

        /// <summary>
        /// Collects chips at the given grid positions, skipping positions with no slot or an empty
        /// slot, so the result can be shorter than points.
        /// </summary>
        protected List<Chip> GetChipsFromAvailSlots(FUEStepFieldState.Pos[] points)
        {
            var result = new List<Chip>();
            foreach (var p in points)
            {
                var slot = FieldAssistant.main.GetSlot(p.x, p.y);
                if (slot && slot.GetChip())
                    result.Add(slot.GetChip());
            }
            return result;
        }

        /// <summary>
        /// Loads a step asset from Resources under DATA_FOLDER, e.g. "FUE_Level11" loads
        /// UI/Match3/FUE/FUE_Level11.
        /// </summary>
        protected FUEStepFieldState LoadFUEStepData(string name)
        {
            return Resources.Load<FUEStepFieldState>(DATA_FOLDER + name);
        }

        /// <summary>
        /// Example: neighbouring slot centres 135 pixels apart on screen give 135 / 90 = 1.5.
        /// </summary>
        protected float CalcScaleForSlot(float slotSize)
        {
            return slotSize / SLOT_IMG_REF_SIZE;
        }

        /// <summary>
        /// Returns a new instance of the first prefab whose name equals name, parented to parent
        /// and recorded for cleanup; returns null if none matches.
        /// </summary>
        virtual protected GameObject FindPrefabAndInstantiate(string name, GameObject[] prefabs, Transform parent = null)
        {
            if (_createdObjects == null)
                _createdObjects = new List<GameObject>();
            foreach (GameObject prefab in prefabs)
                if (prefab.name == name)
                {
                    var go = Instantiate(prefab, parent);
                    _createdObjects.Add(go);
                    return go;
                }
            return null;
        }

        /// <summary>
        /// Parents the mask under the Match3PopupsRoot popup container and applies the start values
        /// before any tween, so the first frame already shows fromOpacity and fromScale. Each tween
        /// setter calls ApplyParams because changing the fields alone does not update the mask. A
        /// tween starts only when start and end differ. Tutorials pass scale*2 to scale, e.g. 3.0
        /// shrinking to 1.5 while opacity rises from 0 to 1 over one second.
        /// </summary>
        virtual protected UIImageMaskController CreateMask(GameObject prefab, Vector2 pos, float fromOpacity, float toOpacity, float fromScale, float toScale, float duration = 1.0f)
        {
            var mask = _currMask = Instantiate(prefab).GetComponent<UIImageMaskController>();
            mask.transform.SetParent(UIMainController.Instance.GetWindow("Match3PopupsRoot").ContainerForPopups, false);
            mask.position = pos;
            mask.scale = Vector2.one * fromScale;
            mask.opacity = fromOpacity;
            mask.ApplyParams();
            if (fromOpacity != toOpacity)
            {
                DOTween.To(() => mask.opacity, x =>
                {
                    mask.opacity = x;
                    mask.ApplyParams();
                }, toOpacity, duration).SetTarget(mask);
            }
            if (fromScale != toScale)
            {
                // Only scale.x is read by the tween; the setter writes the same value to both axes
                // to keep the mask uniform.
                DOTween.To(() => mask.scale.x, x =>
                {
                    mask.scale.x = mask.scale.y = x;
                    mask.ApplyParams();
                }, toScale, duration).SetTarget(mask);
            }
            return mask;
        }

        /// <summary>
        /// Stops the entrance tweens, fades opacity to zero over delay seconds and destroys the
        /// object 0.01 s later, so the fade finishes before removal. _currMask is cleared at once,
        /// not when the object is destroyed.
        /// </summary>
        virtual protected void HideMask(UIImageMaskController mask, float delay = 0.5f)
        {
            mask.DOKill();
            DOTween.To(() => mask.opacity, x =>
            {
                mask.opacity = x;
                mask.ApplyParams();
            }, 0.0f, delay);
            Destroy(mask.gameObject, delay + 0.01f);
            _currMask = null;
        }

        /// <summary>
        /// Reuses the window registered under the prefab's nameId, or adds the prefab as a child
        /// popup of Match3PopupsRoot and looks it up again. It is moved to last sibling to draw
        /// over other popups, any running move tween is stopped, and the tween's positions and
        /// shown flag are reset before ShowElement, so a reused window plays the same entrance as a
        /// new one.
        /// </summary>
        virtual protected UIMatch3FUEWindow ShowPopup(GameObject prefab, Vector2 showPos, Vector2 hidePos)
        {
            var popup = UIMainController.Instance.GetWindow<UIMatch3FUEWindow>(prefab.GetComponent<UIBaseWindow>().nameId);
            if (!popup)
            {
                UIMainController.Instance.GetWindow("Match3PopupsRoot").AddChildPopup(prefab.GetComponent<UIBaseWindow>());
                popup = UIMainController.Instance.GetWindow<UIMatch3FUEWindow>(prefab.GetComponent<UIBaseWindow>().nameId);
            }
            _currPopup = popup;
            popup.OpenWindow();
            popup.GetComponent<RectTransform>().SetAsLastSibling();
            var tweenMove = popup.GetComponent<UITweenMoveAnimation>();
            if (tweenMove.IsAnimationPlaying())
                tweenMove.DOKill();
            tweenMove.TargetElement.anchoredPosition = hidePos;
            tweenMove.fromPosition = showPos;
            tweenMove.toPosition = hidePos;
            tweenMove.isElementShown = false;
            tweenMove.ShowElement(UIAnimationMode.Default);
            return popup;
        }

        /// <summary>
        /// Starts the hide animation now and calls CloseWindow by name after delay seconds, giving
        /// the animation time to play.
        /// </summary>
        virtual protected void HidePopup(UIBaseWindow popup, float delay = 0.6f)
        {
            popup.GetComponent<UITweenMoveAnimation>().HideElement(UIAnimationMode.Default);
            popup.Invoke("CloseWindow", delay);
        }

        /// <summary>
        /// Finishes when the mask is clicked or delay seconds of game time pass, whichever comes
        /// first; the caller cannot tell which. The handler is removed afterwards so later clicks
        /// no longer reach it.
        /// </summary>
        virtual protected IEnumerator WaitUntilClick(UIImageMaskController mask, float delay)
        {
            var time = Time.time;
            var clicked = false;
            var handler = new UnityEngine.Events.UnityAction(() => { clicked = true; });
            mask.OnPointerClickEvent += handler;
            yield return new WaitUntil(() => { return (Time.time - time >= delay) || clicked; });
            mask.OnPointerClickEvent -= handler;
        }

        /// <summary>
        /// Snapshots SessionAssistant.MovesCount and finishes when it changes in either direction
        /// or duration seconds pass.
        /// </summary>
        virtual protected IEnumerator WaitUntilSwap(float duration)
        {
            var time = Time.time;
            int prevMovesCount = SessionAssistant.MovesCount;
            yield return new WaitUntil(() => { return SessionAssistant.MovesCount != prevMovesCount || (Time.time - time >= duration); });
        }

        /// <summary>
        /// Places the arrow offset of the way from center to point, e.g. 0.25 with center (100,100)
        /// and point (100,300) gives (100,150). The angle is that of center minus point plus 180
        /// degrees, the direction from center toward point: here atan2(-200, 0) is -90, plus 180
        /// gives 90. Returns null when no prefab has that name.
        /// </summary>
        virtual protected GameObject FindAndInstantiateArrow(string prefabName, GameObject[] prefabs, Vector3 center, Vector3 point, float offset = 0.25f)
        {
            var go = FindPrefabAndInstantiate(prefabName, prefabs, UIMainController.Instance.windowsRoot);
            if (go)
            {
                Vector3 vec = center - point;
                go.transform.position = Vector3.Lerp(center, point, offset);
                go.transform.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg + 180.0f);
                go.GetComponent<RectTransform>().SetAsLastSibling();
            }
            return go;
        }

        /// <summary>
        /// Turns off the Collider2D on every slot. Tutorials call this to block board input while a
        /// step is shown and pair it with EnableSlotColliders.
        /// </summary>
        virtual protected void DisableSlotColliders()
        {
            foreach (Slot s in FieldAssistant.main.allSlots)
                s.GetComponent<Collider2D>().enabled = false;
        }

        virtual protected void EnableSlotColliders()
        {
            foreach (Slot s in FieldAssistant.main.allSlots)
                s.GetComponent<Collider2D>().enabled = true;
        }
    }
}
