/*
 * Cat character. After the base setup, Awake hands this character's name to an attached
 * MainCharacterAI, skipping it when none is present. Building clicks and Start do nothing.
 */
using UnityEngine;

namespace CharacterSystem
{
    public class CatPerson : BaseCharacter
    {
        private GameController _gameController;


        protected override void Awake()
        {
            base.Awake();

            this.CharacterAI = GetComponent<MainCharacterAI>();
            if (this.CharacterAI != null)
            {
                this.CharacterAI.characterName = this.characterName;
            }
        }

        public override void OnBuildingClick(PetAnimal.EatState state)
        {
            
        }


        void Start()
        {
            
        }
    }
}
