/*
 * Base for scene characters. Awake caches the transform, animator controller and movement
 * controller. Skins are switched by the names of the child objects listed in Skins. For the
 * character named "Alice", every skin change also sets the MagicBox window wardrobe's current
 * CharacterSkin.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CharacterSystem
{
    [RequireComponent(typeof(CharacterAnimatorController))]
    public class BaseCharacter : MonoBehaviour
    {
        public string characterName;
        public Vector3 dialogueOffset;
        public CharacterAnimatorController AnimController;
        public MovementController MovementController;
        public MainCharacterAI CharacterAI;
        public List<GameObject> Skins;

        private Transform _transform;
        private string _curentSkinId;

        protected virtual void Awake()
        {
            AnimController = GetComponent<CharacterAnimatorController>();
            this.MovementController = GetComponent<MovementController> ();
            _transform = transform;
        }

        /// <summary>
        /// Returns zero instead of throwing when called before Awake has cached the transform.
        /// </summary>
        public Vector3 GetPosition()
        {
            if(_transform == null)
            {
                return Vector3.zero;
            }

            return _transform.position;
        }

        public Vector3 GetRotation()
        {
            return transform.eulerAngles;
        }

        public void SetPosition(Vector3 pos)
        {
            _transform.position = pos;
        }

        public void SetRotation(Vector3 rot)
        {
            _transform.rotation = Quaternion.Euler(rot);
        }

        /// <summary>
        /// A non-empty id activates the first Skins entry whose name matches and hides the rest; an
        /// id with no match changes nothing. A null or empty id toggles nothing and only records
        /// the name of the active skin, the last active one in the list if several are.
        /// </summary>
        public void SetCharacterSkin(string id)
        {
            for (int i = 0; i < Skins.Count; i++)
            {
                if (string.IsNullOrEmpty(id))
                {
                    if (Skins[i].activeSelf)
                    {
                        _curentSkinId = Skins[i].name;
                    }

                    // Runs on every loop pass in the empty-id case, so the wardrobe ends up with
                    // the skin recorded by the last pass.
                    if (characterName == "Alice")
                    {
                        UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox").wardrobeContainer.currentCharacterSkin = GameController.Instance.MagicBox.GetCharacterSkinByName(_curentSkinId);
                    }
                }
                else if (Skins[i].name == id)
                {                    
                    DisableAllSkins();
                    Skins[i].SetActive(true);
                    _curentSkinId = id;

                    if (characterName == "Alice")
                    {
                        UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox").wardrobeContainer.currentCharacterSkin = GameController.Instance.MagicBox.GetCharacterSkinByName(_curentSkinId);
                    }

                    return;
                }
            }
        }

        public string GetCurrentCharacterSkin()
        {
            // Returns an empty string instead of null before any skin has been recorded.
            return string.IsNullOrEmpty(_curentSkinId) ? string.Empty : _curentSkinId;
        }

        private void DisableAllSkins()
        {
            for (int i = 0; i < Skins.Count; i++)
            {
                Skins[i].SetActive(false);
            }
        }

        public virtual void OnBuildingClick(PetAnimal.EatState state)
        {
        }
    }
}
