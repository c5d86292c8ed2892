/*
 * Property attribute holding an optional type restriction. The parameterless constructor leaves it
 * null.
 */
using System;
using UnityEngine;

namespace UnityToolbag
{
    public class ResourcePathAttribute : PropertyAttribute
    {
        public Type allowedType;

        public ResourcePathAttribute()
        {
            this.allowedType = null;
        }

        public ResourcePathAttribute(Type restrictType)
        {
            this.allowedType = restrictType;
        }
    }
}
