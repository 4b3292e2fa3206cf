/*
 * Inspector hint: shows (or, with Inverse, hides) the field only while the bool field(s) named by
 * ConditionalSourceField (and ConditionalSourceField2) are true; HideInInspector hides it instead
 * of greying it out. It changes nothing at run time.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
public class ConditionalHideAttribute : Attribute
{
    public string ConditionalSourceField = "";
    public string ConditionalSourceField2 = "";
    public bool HideInInspector = false;
    public bool Inverse = false;

    public ConditionalHideAttribute(string conditionalSourceField)
    {
        ConditionalSourceField = conditionalSourceField;
    }

    public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector)
    {
        ConditionalSourceField = conditionalSourceField;
        HideInInspector = hideInInspector;
    }

    public ConditionalHideAttribute(bool hideInInspector)
    {
        HideInInspector = hideInInspector;
    }
}
