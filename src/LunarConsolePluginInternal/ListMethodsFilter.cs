/*
 * Predicate that accepts or rejects a reflected MethodInfo.
 */
using System.Reflection;

namespace LunarConsolePluginInternal
{
    public delegate bool ListMethodsFilter(MethodInfo method);
}
