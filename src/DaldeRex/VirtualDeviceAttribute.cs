/*
 * Flags a class or struct as a virtual device through a boolean attribute. IsVirtual inspects the
 * object's runtime type and returns the attribute's value, or false when the type lacks it.
 */
using System;
using System.Runtime.InteropServices;

namespace DaldeRex
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class VirtualDeviceAttribute : Attribute
    {
        private struct PrivateDefault
        {
            public const bool isVirtualDevice = false;
        }


        private bool isVirtualDevice;


        public VirtualDeviceAttribute(
            [In, MarshalAs(UnmanagedType.U1)] bool isVirtual
        )
        {
            isVirtualDevice = isVirtual;
        }


        #region Methods
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsVirtual([In] object obj)
        {
            bool isVirtual = false;

            // Attributes on base types are ignored because inherit is false, and a null obj throws
            // on GetType.
            object[] atts = obj.GetType().GetCustomAttributes(false);
            foreach (object attribute in atts)
            {
                if (attribute is VirtualDeviceAttribute)
                {
                    isVirtual = ((VirtualDeviceAttribute)attribute).isVirtualDevice;
                }
            }
            return isVirtual;
        }
        #endregion
    }
}
