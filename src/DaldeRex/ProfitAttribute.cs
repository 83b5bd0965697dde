/*
 * Marks a class or struct as for-profit with a boolean attribute. IsProfit reads the flag from an
 * object's runtime type and reports false when no such attribute is present.
 */
using System;
using System.Runtime.InteropServices;


namespace DaldeRex
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class ProfitAttribute : Attribute
    {
        private struct PrivateDefault
        {
            public const bool isProfit = false;
        }


        private bool isProfit;


        public ProfitAttribute(
            [In, MarshalAs(UnmanagedType.U1)] bool forProfit
        )
        {
            isProfit = forProfit;
        }


        #region Methods
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsProfit([In] object obj)
        {
            bool forProfit = false;

            // Only the runtime type's own attributes are read, not inherited ones, and obj must be
            // non-null for GetType to succeed.
            object[] atts = obj.GetType().GetCustomAttributes(false);
            foreach (object attribute in atts)
            {
                if (attribute is ProfitAttribute)
                {
                    forProfit = ((ProfitAttribute)attribute).isProfit;
                }
            }
            return forProfit;
        }
        #endregion
    }
}
