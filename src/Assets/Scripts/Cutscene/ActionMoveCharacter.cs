/*
 * Cut-scene step that walks a character to a point along the waypoints (MovementController) and
 * waits until it has stopped there; it may turn to one of eight directions on arrival or leave
 * the garden (the character is removed). ForceFinish puts the character at the end point at once.
 * Parameters: <character>, <x> <y> <z>, <speed>, <direction> (-1 keeps the facing), <delete>,
 * <donotwaitforfinish>.
 */
using System;
using System.Xml;
using Assets.Scripts.Quests;
using CharacterSystem;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// The movement controller found in Start is polled each frame until the walk is over.
    /// </summary>
    public class ActionMoveCharacter : ActionBase
    {
        private string _characterName;
        private Vector3 _target;
        /// <summary>
        /// These defaults hold when the XML leaves the parameter out: a speed of 2, the current
        /// facing kept, and the character not removed.
        /// </summary>
        private float _speed = 2f;
        private int _direction = -1;
        private bool _delete;

        /// <summary>
        /// Only Start sets this field; ForceFinish looks the character up again, so it works even
        /// if Start never ran.
        /// </summary>
        private MovementController _movement;

        public override void Start()
        {
            base.Start();

            BaseCharacter character = GameController.Instance.GetCharacterByName(_characterName);
            _movement = character != null ? character.MovementController : null;
            // With no such character or no movement controller, the action finishes at once, so
            // the stage is not left waiting.
            if (_movement == null)
            {
                Debug.LogFormat("MoveCharacter: no character {0} that can move", _characterName);
                Finish();
                return;
            }
            // The walk is only started here; Update finds out when it ends.
            _movement.MoveToTarget(_target, _speed, _direction, _delete);
        }

        public override void Update()
        {
            // The speed drops to 0 when the walk ends (or the character was removed on arrival).
            if (_movement == null || _movement.GetCurrentSpeed() <= 0f)
            {
                // Finishing lets the stage go on to its next action.
                Finish();
            }
        }

        public override void ForceFinish()
        {
            // If the character is not in the scene, nothing is moved and the action is only marked
            // finished.
            BaseCharacter character = GameController.Instance.GetCharacterByName(_characterName);
            if (character != null)
            {
                if (character.MovementController != null)
                {
                    // Resetting and stopping the movement cancels any walk in progress, so the
                    // character does not keep walking after being placed.
                    character.MovementController.ResetMovement();
                    character.MovementController.Stop();
                }
                if (_delete)
                {
                    // Removing the character here matches what a walk with delete ends in.
                    GameController.Instance.RemoveCharacterFromScene(_characterName);
                }
                else
                {
                    // The character is placed at the target without playing the turn to the
                    // arrival direction.
                    character.SetPosition(_target);
                }
            }
            // The action is marked finished only after the character has been placed or removed.
            base.ForceFinish();
        }

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string name = string.Empty;
            string value = string.Empty;
            try
            {
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    name = subtree.Name;
                    subtree.Read();
                    value = subtree.Value;

                    switch (name)
                    {
                        case "character":
                            _characterName = value;
                            break;
                        case "x":
                            _target.x = ReadFloat(value);
                            break;
                        case "y":
                            _target.y = ReadFloat(value);
                            break;
                        case "z":
                            _target.z = ReadFloat(value);
                            break;
                        case "speed":
                            _speed = ReadFloat(value);
                            break;
                        case "direction":
                            // Any text that is not an integer throws here, and the catch below
                            // turns that into a failed read.
                            _direction = Convert.ToInt32(value);
                            break;
                        case "delete":
                            _delete = Convert.ToBoolean(value);
                            break;
                        case "donotwaitforfinish":
                            DoNotWaitForFinish = Convert.ToBoolean(value);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0}:{1}", name, value);
                            break;
                    }
                }

                // The read succeeds only with a character name; a target coordinate that is left
                // out stays at zero.
                return !string.IsNullOrEmpty(_characterName);
            }
            catch (Exception e)
            {
                // The error log names the last parameter read and its value, and the method then
                // returns false.
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", name, value);
            }

            return false;
        }
    }
}
