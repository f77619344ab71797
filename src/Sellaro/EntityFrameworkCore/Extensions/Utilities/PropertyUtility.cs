/*
 * Reads and writes the hi/lo annotations on property metadata under the "hilo:name" and
 * "hilo:blocksize" keys.
 */
using Microsoft.EntityFrameworkCore.Metadata;

namespace Sellaro.EntityFrameworkCore.Extensions.Utilities;

public static class PropertyUtility
{
    internal static void SetHiloName(this IMutableProperty property, string name) =>
        property.SetOrRemoveAnnotation("hilo:name", name);

    internal static void SetHiloBlockSize(this IMutableProperty property, int blockSize) =>
            property.SetOrRemoveAnnotation("hilo:blocksize", blockSize);

    /// <summary>
    /// Returns null when the annotation is absent, which the selector uses to skip unmarked
    /// properties.
    /// </summary>
    internal static string GetHiloName(this IProperty property) =>
        (string)property["hilo:name"];

    internal static int GetHiloBlockSize(this IProperty property) =>
        (int)property["hilo:blocksize"];
}
