/*
 * Creates a new random GUID as 32 hexadecimal digits without hyphens.
 */
using System;
using UnityEngine;

namespace Cymemex.Framework
{
    public class Utility
    {
        public Utility()
        {
        }

        public static string CreateGUID()
        {
            return System.Guid.NewGuid().ToString("N");
        }
    }


}
