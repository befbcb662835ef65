namespace Craft
{
    /// <summary>
    /// Crafting items. The six tokens (values 0 to 5) follow the personalization categories;
    /// the three tools (6 to 8) follow the slot offsets they give in CraftUIManager.Combine.
    /// The Craft Inventory elements are ordered to match these values.
    /// </summary>
    public enum Type
    {
        hatToken,
        hairToken,
        shirtToken,
        pantToken,
        shoesToken,
        accessoryToken,
        scissors,
        tape,
        tinctureTube
    }
}
