/*
 * Cut-scene step that plays an animation on a character (or on the animation objects of that
 * name) through its CharacterAnimatorController, and waits until the controller reports the end
 * or the given time has passed. Parameters: <character>, <animation>, <time> (seconds), <count>
 * (0 plays a timed bool, more fires a trigger), <donotwaitforfinish>.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Assets.Scripts.Quests;
using CharacterSystem;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    public class ActionPlayAnimation : ActionBase
    {
        /// <summary>
        /// Set by ReadXml. Start looks up a character and animation objects by this one name, so
        /// one name can drive several controllers.
        /// </summary>
        private string _characterName;
        private string _animationName;
        /// <summary>
        /// Seconds after which Update ends the step even if no controller has reported the end.
        /// With no &lt;time&gt; parameter it stays 0, and the first Update finishes the step.
        /// </summary>
        private float _time;
        private int _playCount;

        /// <summary>
        /// Rebuilt on each Start. Update polls every entry, and one controller reporting the end is
        /// enough to finish.
        /// </summary>
        private readonly List<CharacterAnimatorController> _controllers = new List<CharacterAnimatorController>();
        private float _elapsed;

        public override void Start()
        {
            base.Start();
            // Reset here so that a restarted step counts its time from zero again.
            _elapsed = 0f;
            _controllers.Clear();

            BaseCharacter character = GameController.Instance.GetCharacterByName(_characterName);
            if (character != null && character.AnimController != null)
            {
                _controllers.Add(character.AnimController);
            }
            foreach (AnimationObject animationObject in GameController.Instance.GetAnimationObjectByName(_characterName))
            {
                if (animationObject != null && animationObject.AnimController != null)
                {
                    _controllers.Add(animationObject.AnimController);
                }
            }

            // Nothing matched the name, so the step finishes at once instead of waiting out its
            // time, and PlayAnimation is never called.
            if (_controllers.Count == 0)
            {
                Debug.LogFormat("PlayAnimation: nothing named {0}", _characterName);
                Finish();
                return;
            }
            foreach (CharacterAnimatorController controller in _controllers)
            {
                // Every controller gets the same name, time and count, so a character and
                // animation objects that share a name animate together.
                controller.PlayAnimation(_animationName, _time, _playCount);
            }
        }

        public override void Update()
        {
            _elapsed += Time.deltaTime;
            // The time check comes first. For example, with a time of 2 and frames of 0.5 s, the
            // step ends on the fourth Update unless a controller reports the end sooner.
            bool ended = _elapsed >= _time;
            foreach (CharacterAnimatorController controller in _controllers)
            {
                if (controller != null && controller.isSetAnimationEnd)
                {
                    ended = true;
                }
            }
            if (ended)
            {
                Finish();
            }
        }

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string name = string.Empty;
            string value = string.Empty;
            try
            {
                // MoveToContent places the reader on the action element itself, and each later
                // Read walks its children.
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    name = subtree.Name;
                    // Steps from the parameter element onto its text node, so that Value is the
                    // parameter text.
                    subtree.Read();
                    value = subtree.Value;

                    switch (name)
                    {
                        case "character":
                            _characterName = value;
                            break;
                        case "animation":
                            _animationName = value;
                            break;
                        case "time":
                            _time = ReadFloat(value);
                            break;
                        case "count":
                            // Convert.ToInt32 and Convert.ToBoolean throw on text that is not a
                            // number or "true"/"false". The catch below then logs the last name
                            // and value, and ReadXml returns false.
                            _playCount = Convert.ToInt32(value);
                            break;
                        case "donotwaitforfinish":
                            DoNotWaitForFinish = Convert.ToBoolean(value);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0}:{1}", name, value);
                            break;
                    }
                }

                // Parsing succeeds only with both a character and an animation name. Time and
                // count may be absent and then stay 0.
                return !string.IsNullOrEmpty(_characterName) && !string.IsNullOrEmpty(_animationName);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", name, value);
            }

            return false;
        }
    }
}
