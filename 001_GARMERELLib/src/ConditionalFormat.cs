/*
 * A serializable data-contract record that pairs an expression string with a System.Drawing
 * foreground color and a description, all assigned only through the constructor or the setters.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    [DataContract(Namespace = "http://www.valrelin.com/")]
    [Serializable]
    public class ConditionalFormat
    {
        [DataMember]
        public string Expression { get; set; }

        [DataMember]
        public Color ForeColor { get; set; }

        [DataMember]
        public string Description { get; set; }

        public ConditionalFormat(string Expression, Color ForeColor, string Description)
        {
            this.Expression = Expression;
            this.ForeColor = ForeColor;
            this.Description = Description;
        }

    }
}
