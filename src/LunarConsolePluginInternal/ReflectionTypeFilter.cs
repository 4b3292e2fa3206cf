/*
 * Predicate that accepts or rejects a reflected Type.
 */
using System;
using System.Reflection.Emit;

namespace LunarConsolePluginInternal
{
    public delegate bool ReflectionTypeFilter(Type type);
}
