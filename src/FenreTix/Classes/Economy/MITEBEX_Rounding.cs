/*
 * Holds a price rounding rule made of a method and two numeric parameters, which can be copied,
 * shown, serialized to XML and applied to a value. Apply scales the input by Parameter1, rounds
 * halves away from zero, scales back, then rounds to Parameter2 decimal places. The static factory
 * builds the 5-cent form of the rule, with Parameter1 set to 20 and Parameter2 set to 2.
 */
using System;
using System.ComponentModel;
using System.Xml;
using FenreTix.Classes.Xml;
using FenreTix.Classes.Reflection;
using FenreTix.Classes.Utils;
using System.Runtime.InteropServices;

namespace FenreTix.Classes.Economy
{
    [DescriptionAttribute("The rounding applied to prices")]
    [BrowsableAttribute(true)]
    [ComVisible(true)]
    public class MITEBEX_Rounding : MITEBEX_XmlSerializableDeserializable
    {
        [DescriptionAttribute("The method used to apply the rounding")]
        [BrowsableAttribute(true)]
        public MITEBEX_RoundingMethod Method { get; set; }

        private const string _parameter1TagName = "parameter1";
        [BrowsableAttribute(true)]
        [DescriptionAttribute("The first parameter applied to the rounding method")]
        public double Parameter1 { get; set; }
        private const string _parameter2TagName = "parameter2";
        [BrowsableAttribute(true)]
        [DescriptionAttribute("The second parameter applied to the rounding method")]
        public double Parameter2 { get; set; }

        public MITEBEX_Rounding(MITEBEX_Rounding src)
        {
            if (src == null)
            {
                // A null source returns early, so the properties keep their type defaults. They do
                // not get the values the parameterless constructor would set.
                return;
            }

            Parameter1 = src.Parameter1;
            Parameter2 = src.Parameter2;
            Method = src.Method;
        }


        public MITEBEX_Rounding()
        {
            Parameter1 = 0;
            Parameter2 = 0;
            Method = MITEBEX_RoundingMethod.None;
        }

        public override string ToString()
        {
            // Only Parameter1 and the method appear here; Parameter2 is left out.
            return string.Format("{0} using {1} method",Parameter1,Method);
        }



        public override void SerializeIntoXmlNode(XmlNode parentNode)
        {
            base.SerializeIntoXmlNode(parentNode);

            SerializationProcessor.SerializeIntoXmlNode(parentNode, Method, _methodTagName);
            SerializationProcessor.SerializeIntoXmlNode_Double(parentNode, Parameter1, _parameter1TagName);
            SerializationProcessor.SerializeIntoXmlNode_Double(parentNode, Parameter2, _parameter2TagName);
        }

        public override void FromXmlNode(XmlNode nodo)
        {
            if (nodo == null) { throw new MITEBEX_ArgumentNullException(456778990111705, "nodo", "Unable to deserialize because the given xml node is null"); }

            // Method is read from the "method" child element, and the current value plus the
            // away-from-zero method are passed along for when it cannot be read.
            Method = SerializationProcessor.FromParentXmlNode<MITEBEX_RoundingMethod>(nodo, Method, _methodTagName, MITEBEX_RoundingMethod.MidpointRoundingAwayFromZero);

            // A missing parameter element reads as 0. With Parameter1 at 0, Apply on a finite
            // input computes 0/0 and gives NaN.
            Parameter1 = SerializationProcessor.FromParentXmlNode_Double(nodo, _parameter1TagName, 0);
            Parameter2 = SerializationProcessor.FromParentXmlNode_Double(nodo, _parameter2TagName, 0);
        }

        private const string _methodTagName = "method";

        public override string XmlNodeTagName { get { return "rounding"; } }
        
        public double Apply(double input)
        {
            switch (Method)
            {
                case MITEBEX_RoundingMethod.None:
                    return input;
                case MITEBEX_RoundingMethod.MidpointRoundingAwayFromZero:
                    // Worked example with Parameter1 20 and Parameter2 2: 1.125*20 = 22.5 rounds
                    // to 23, and 23/20 = 1.15. For 1.12: 22.4 rounds to 22, giving 1.1. Parameter2
                    // is truncated to an int, and Math.Round throws ArgumentOutOfRangeException
                    // unless it lies between 0 and 15.
                    return Math.Round(Math.Round(input * Parameter1, MidpointRounding.AwayFromZero) / Parameter1, (Int32)Parameter2);
                default:
                    return input;
            }
        }


        public static MITEBEX_Rounding GetNewRoundingAt5Cent_HalfwayRoundedUp()
        {
            MITEBEX_Rounding rounding = new MITEBEX_Rounding();
                rounding.Method = MITEBEX_RoundingMethod.MidpointRoundingAwayFromZero;
                rounding.Parameter1 = 20;
                rounding.Parameter2 = 2;
            return rounding;
        }
    }
}
