/*
 * Main character. After the base setup, Awake takes the MainCharacterAI on the same object and
 * gives it this character's name, with no check that the component is present. Building clicks are
 * ignored.
 */
using UnityEngine;

namespace CharacterSystem
{
    public class AlicePerson : BaseCharacter
    {
        private GameController _gameController;


        protected override void Awake()
        {
            base.Awake();

            this.CharacterAI = GetComponent<MainCharacterAI>();
            this.CharacterAI.characterName = this.characterName;
        }

        public override void OnBuildingClick(PetAnimal.EatState state)
        {
            
        }


        // Use this for initialization
        void Start()
        {
            _gameController = FindObjectOfType<GameController>();
        }
    }
}
