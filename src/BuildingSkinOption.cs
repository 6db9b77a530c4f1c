/*
 * A look the player can give a building in the customization window: its skin name, its price in
 * coins and whether the player owns it (free options are owned from the start).
 */
public class BuildingSkinOption
{
    public string Name { get; private set; }
    public int Price { get; private set; }
    public bool Purchased { get; set; }

    public BuildingSkinOption(string name, int price)
    {
        Name = name;
        Price = price;
        Purchased = price <= 0;
    }
}
