// The sides of the city; FractionMap keeps how each side relates to each other.
public enum CharacterFraction
{
    StandartNPC,
    Enemy,
    Player,
    Police
}
