/*
 * Text value that can also be read as an Int32, a type or an object.
 */
using System;

namespace ValroLio
{
    public interface IValueString
    {
        String Text
        {
            get;
        }

        int ToInt32();

        Type GetValueType();

        Object GetValue();
    }
}
