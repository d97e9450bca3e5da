/*
 * Property attribute carrying an optional default string, which the parameterless constructor
 * leaves null.
 */
using UnityEngine;

public class EventAttribute : PropertyAttribute
{
    public readonly string defaultValue;

    public EventAttribute() { }

    public EventAttribute(string defaultValue)
    {
        this.defaultValue = defaultValue;
    }

}
