/*
 * Describes the extension to EF Core; contexts with the same table name share one internal service
 * provider, and with it the cached hi/lo generators that write to that table.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using System.Collections.Immutable;

namespace Sellaro.EntityFrameworkCore.Extensions;

public class SellaroMySqlExtensionInfo(IDbContextOptionsExtension extension)
    : DbContextOptionsExtensionInfo(extension)
{
    public override int GetServiceProviderHashCode() => ((SellaroMySqlExtension)Extension).HiloTableName.GetHashCode();

    public override bool ShouldUseSameServiceProvider(DbContextOptionsExtensionInfo other) =>
        ((SellaroMySqlExtension)other.Extension).HiloTableName == ((SellaroMySqlExtension)Extension).HiloTableName;

    public override void PopulateDebugInfo(IDictionary<string, string> debugInfo) => debugInfo["Hilo:Key"] = "1";

    public override bool IsDatabaseProvider { get; } = false;

    public override string LogFragment => "test";
}
