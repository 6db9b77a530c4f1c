/*
 * Car character. Awake runs the base setup, then passes the character name to a MainCharacterAI
 * only if one is attached. Building clicks and Start do nothing.
 */
using UnityEngine;

namespace CharacterSystem
{
    public class CarObject : BaseCharacter
    {
        private GameController _gameController;

        
        protected override void Awake()
        {
            base.Awake();

            this.CharacterAI = GetComponent<MainCharacterAI>();
            if(this.CharacterAI != null)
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
