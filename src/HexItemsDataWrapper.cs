using System;

/// <summary>
/// Holds the items array as a field so the whole list serializes as one object.
/// </summary>
[Serializable]
public class HexItemsDataWrapper
{
    public HexItemData[] hexItemsData;
}

[Serializable]
public class HexItemData
{
    public string spritePath; // Ruta del sprite
    public string name;       // Nombre del item
    public int value;         // Valor del item
    public int cost;          // Costo del item
}
