using UnityEngine;

/// <summary>
/// Defines a wheelspedia definition. This is really just a title and description bundled together. For readability.
/// </summary>
[System.Serializable]
public struct WheelspediaDefinition
{
    public string title;
    public string definition;

    public WheelspediaDefinition (string title, string definition)
    {
        this.title = title;
        this.definition = definition;
    }
}

/// <summary>
/// This class lays the foundation for the Wheelspedia entity. A Wheelspedia Entry is an entity that tracks data to show the player.
/// The 3 essential parts are: An Entry Type, A topic of 1 or more string indicating navigation links, and the definition(s)
/// </summary>
[System.Serializable]
public struct WheelspediaEntry
{
    public string[] topic;
    public WheelspediaEntryType type;
    public WheelspediaDefinition[] definitions;

    public WheelspediaEntry (WheelspediaEntryType type, string[] topic, WheelspediaDefinition[] definitions)
    {
        this.type = type;
        this.topic = topic;
        this.definitions = definitions;
    }
}
