/*
 * Copies the Result of each container into a new array of the same length and order, turning a
 * list of IUnifiedContainer<T1> wrappers into a plain T1 array.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Scripts.Common.Helpers
{
    public static class GenericHelper
    {
        public static T1[] GetIArray<T1, T2>(IList<T2> arrCont) where T1 : class where T2: IUnifiedContainer<T1>
        {
            T1[] arr = new T1[arrCont.Count];
            for( int i = 0; i < arr.Length; ++ i )
            {
                arr[i] = arrCont[i].Result;
            }
            return arr;
        }
    }
}
