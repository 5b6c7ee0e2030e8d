/*
 * Enumerates product categories with explicit values declared out of numeric order, so members
 * must be matched by value, not position. Neither 0 nor 6 has a name, so a default-initialized
 * field holds an unnamed value.
 */
using System;
using System.Runtime.InteropServices;

namespace S50cSys22;

[Guid("02D09AE2-5EA7-4211-BE9E-1A9C53744A4D")]
[TypeIdentifier("02A3E2E0-4A7A-4643-9CBC-F680212B3536", "S50cSys22.ProductCategoryEnum")]
public enum ProductCategoryEnum
{
    pcMerchandise = 1,
    pcRawMaterials = 2,
    pcConsumables = 8,
    pcOtherInventories = 9,
    pcPackaging = 10,
    pcFinishedGoods = 3,
    pcSubProducts = 4,
    pcResiduesAndScrap = 11,
    pcWorkInProgress = 5,
    pcUnderConsignment = 7,
    pcBiologicalAssets = 12
}
