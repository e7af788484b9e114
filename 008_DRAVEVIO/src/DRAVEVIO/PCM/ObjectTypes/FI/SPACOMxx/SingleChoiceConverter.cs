/*
 * Converts an EnumeratedValue to its Description text for display. Only string is announced as a
 * target, and any other value or target type falls through to the base TypeConverter.
 */
using System;
using System.ComponentModel;

namespace DRAVEVIO.PCM.ObjectTypes.FI.SPACOMxx
{
    /// <summary>
    /// This class is meant to extend the standard type converter into a combo box.
    /// </summary>
    public class SingleChoiceConverter : TypeConverter
    {
        #region ITypeConverter Members
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Claiming string support is what lets callers ask ConvertTo for the display text.
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                EnumeratedValue enumeratedValue = value as EnumeratedValue;
                // A null value, or any object that is not an EnumeratedValue, skips this branch
                // and is converted by the base class.
                if (enumeratedValue != null)
                {
                    return enumeratedValue.Description;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        #endregion
    }
}
