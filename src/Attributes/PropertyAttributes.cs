/*
 * Attribute classes that carry labels, value ranges and indent levels onto serialized fields for
 * the inspector. They hold data only, in public fields set by their constructors. Subclasses of
 * IndentedPropertyAttribute add an optional indent that defaults to 0. Foldout, Indent and Title
 * derive from PropertyAttribute directly and take no indent.
 */
using UnityEngine;
namespace Attributes
{
    //  --------------------------------------------------
    //  ---------------- Title ----------------------
    //  --------------------------------------------------
    public class Foldout : PropertyAttribute
    {
        public string name;

        public Foldout(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// Standalone indent attribute with its own field, separate from the indent that
    /// IndentedPropertyAttribute gives its subclasses.
    /// </summary>
    public class Indent : PropertyAttribute
    {
        public int indent;

        public Indent(int indent)
        {
            this.indent = indent;
        }
    }

    /// <summary>
    /// Labelled range attribute; min and max are stored as given, with no check that min is below
    /// max.
    /// </summary>
    public class MinMaxSlider : IndentedPropertyAttribute
    {
        public string name;
        public float min, max;

        public MinMaxSlider(string name, float min, float max, int indent = 0)
        {
            this.name = name;
            this.min = min;
            this.max = max;
            this.indent = indent;
        }
    }

    public class Name : IndentedPropertyAttribute
    {
        public string name;

        public Name(string name, int indent = 0)
        {
            this.name = name;
            this.indent = indent;
        }
    }

    /// <summary>
    /// Same range fields as MinMaxSlider but without a label.
    /// </summary>
    public class Scope : IndentedPropertyAttribute
    {
        public float min, max;

        public Scope(float min, float max, int indent = 0)
        {
            this.min = min;
            this.max = max;
            this.indent = indent;
        }
    }

    public class Subtitle : IndentedPropertyAttribute
    {
        public string subtitle;

        public Subtitle(string subtitle, int indent = 0)
        {
            this.subtitle = subtitle;
            this.indent = indent;
        }
    }

    public class Title : PropertyAttribute
    {
        public string title;

        public Title(string title)
        {
            this.title = title;
        }
    }

}
