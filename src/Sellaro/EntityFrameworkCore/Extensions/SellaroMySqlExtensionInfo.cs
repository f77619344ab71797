/*
 * Describes the extension to EF Core; the fixed hash code and constant true mean every context
 * using it shares one internal service provider, whatever table name is set.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Collections.Immutable;

namespace Sellaro.EntityFrameworkCore.Extensions;

public class SellaroMySqlExtensionInfo(IDbContextOptionsExtension extension)
    : DbContextOptionsExtensionInfo(extension)
{
    public override int GetServiceProviderHashCode() => 321;

    public override bool ShouldUseSameServiceProvider(DbContextOptionsExtensionInfo other) => true;

    public override void PopulateDebugInfo(IDictionary<string, string> debugInfo) => debugInfo["Hilo:Key"] = "1";

    public override bool IsDatabaseProvider { get; } = false;

    public override string LogFragment => "test";
}
