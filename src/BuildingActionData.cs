/*
 * What a character does at a building: Name is the CharacterActions file whose stages are queued
 * for the character (MainCharacterAI.AddBuildingActionStage) and carried by those stages.
 */
public class BuildingActionData
{
    public string Name;
}
