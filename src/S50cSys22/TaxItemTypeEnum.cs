/*
 * Embedded COM interop enum whose values pick all items (0), products only (1) or services only
 * (2).
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace S50cSys22
{
	[Guid("EF91E3D6-7BAA-4B45-B947-FE06D054C165")]
	[TypeIdentifier("02A3E2E0-4A7A-4643-9CBC-F680212B3536", "S50cSys22.TaxItemTypeEnum")]
	public enum TaxItemTypeEnum
	{
		txitmAll = 0,
		txitmProduct = 1,
		txitmService = 2,
	}
}
