/*
 * Declares an attribute that tags fields, properties or methods with a pulser setting name and
 * describes how that setting is handled: its role, index, units, and factory and volatile flags.
 */
namespace ValroLio
{
    using System;

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, Inherited = true)]
    public class PulserSettingAttribute : Attribute
    {
        public string SettingName { get; private set; }

        public PulserPropertyRole Role { get; private set; }

        public int IndexValue { get; set; }

        public PROPERTY_UNITS Units { get; set; }

        public bool IsFactoryProperty { get; set; }

        public bool IsVolatile { get; set; }

        /// <summary>
        /// Defaults the role to DIRECT. Both constructors leave the index at 0, the units at
        /// UNIT_NONE and both flags false.
        /// </summary>
        public PulserSettingAttribute(string propertyName) : this(propertyName, PulserPropertyRole.DIRECT)
        {
        }

        public PulserSettingAttribute(string propertyName,PulserPropertyRole role)
        {
            SettingName = propertyName;
            Role = role;
            IndexValue = 0;
            IsFactoryProperty = false;
            IsVolatile = false;
            Units = PROPERTY_UNITS.UNIT_NONE;
        }
    }
}
