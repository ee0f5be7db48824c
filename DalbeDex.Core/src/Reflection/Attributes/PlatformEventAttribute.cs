/*
 * Marker attribute that carries no data of its own.
 */
using System;

namespace DalbeDex.Reflection.Attributes
{
    public class PlatformEventAttribute : Attribute
    {
    }
}
