/*
 * Marks a property for hi/lo generation by storing its key name and block size as annotations.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Sellaro.EntityFrameworkCore.Extensions.Utilities;

public static class PropertyBuilderUtility
{
    public static void UseHilo(this PropertyBuilder propertyBuilder) =>
    UseHilo(propertyBuilder, propertyBuilder.Metadata.DeclaringEntityType.ClrType.Name);

    public static void UseHilo(this PropertyBuilder propertyBuilder, string? name = null, int blockSize = 10)
    {
        // A blank name falls back to the entity class name, so an Order entity uses the counter
        // row "Order".
        if (string.IsNullOrWhiteSpace(name))
            name = propertyBuilder.Metadata.DeclaringEntityType.ClrType.Name;

        PropertyUtility.SetHiloName(propertyBuilder.Metadata, name);
        PropertyUtility.SetHiloBlockSize(propertyBuilder.Metadata, blockSize);
    }
}
