/*
 * Defines a parameterless void callback type that differs from the entity one only in its type
 * identifier name.
 */
using System.Runtime.InteropServices;

namespace S50cBL22;

[TypeIdentifier("B646357F-C92A-4051-8B2D-EA0175BCF0AB", "S50cBL22.__ExtenderSystemEvents_OnDisposeEventHandler")]
public delegate void __ExtenderSystemEvents_OnDisposeEventHandler();
