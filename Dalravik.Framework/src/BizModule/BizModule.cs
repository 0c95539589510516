/*
 * Base type for business modules, whose CreateModule builds any subclass through its public
 * parameterless constructor and so runs its field initializers.
 */
using System;

namespace Dalravik.Framework.BizModule
{
    public class BizModule
    {
        public static T CreateModule<T>() where T : BizModule
        {
            return Activator.CreateInstance<T>();    
        }
    }
}
