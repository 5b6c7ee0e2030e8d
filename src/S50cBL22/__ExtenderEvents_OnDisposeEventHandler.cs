/*
 * Defines a parameterless void callback type, matched across assemblies by its type identifier.
 */
using System.Runtime.InteropServices;

namespace S50cBL22;

[TypeIdentifier("B646357F-C92A-4051-8B2D-EA0175BCF0AB", "S50cBL22.__ExtenderEvents_OnDisposeEventHandler")]
public delegate void __ExtenderEvents_OnDisposeEventHandler();
