/*
 * Turns on hi/lo key generation for a context by swapping in the selector that builds
 * counter-backed generators and recording the table name on the options extension, so calling it
 * twice updates one extension.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Sellaro.EntityFrameworkCore.Extensions;

namespace Microsoft.EntityFrameworkCore;

public static class DbContextOptionsBuilderExtensions
{
    public static DbContextOptionsBuilder UseMySqlExtensions(this DbContextOptionsBuilder optionsBuilder, string hiloTableName = "hilo_generator")
    {
        optionsBuilder.ReplaceService<IValueGeneratorSelector, MySqlValueGeneratorSelector>();
        ((IDbContextOptionsBuilderInfrastructure)optionsBuilder).AddOrUpdateExtension(SellaroMySqlExtension.GetOrCreateExtension(optionsBuilder).WithHiloTableName(hiloTableName));
        return optionsBuilder;
    }
}
