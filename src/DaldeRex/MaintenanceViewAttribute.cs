/*
 * Lets a class or struct opt into a maintenance view through a boolean attribute. The static check
 * looks the flag up on an object's runtime type and returns false when the attribute is absent.
 */
using System;
using System.Runtime.InteropServices;


namespace DaldeRex
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class MaintenanceViewAttribute : Attribute
    {
        private struct PrivateDefault
        {
            public const bool showMaintenanceView = false;
        }


        private bool showMaintenanceView;


        public MaintenanceViewAttribute(
            [In, MarshalAs(UnmanagedType.U1)] bool showMaintenance
        )
        {
            showMaintenanceView = showMaintenance;
        }


        #region Methods
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool ShowMaintenanceView([In] object obj)
        {
            // Inheritance is not searched, so the attribute must be declared on the object's exact
            // type. obj must not be null because GetType is called on it.
            object[] atts = obj.GetType().GetCustomAttributes(false);
            bool maintenance = false;
            foreach (object attribute in atts)
            {
                if (attribute is MaintenanceViewAttribute)
                {
                    maintenance = ((MaintenanceViewAttribute)attribute).showMaintenanceView;
                }
            }
            return maintenance;
        }
        #endregion
    }
}
