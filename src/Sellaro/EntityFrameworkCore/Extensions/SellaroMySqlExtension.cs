/*
 * Holds the hi/lo options as an EF Core options extension, and applying it registers the custom
 * value generator selector; its values are not changed in place, so every change goes through a
 * copy.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.DependencyInjection;

namespace Sellaro.EntityFrameworkCore.Extensions;

public class SellaroMySqlExtension : IDbContextOptionsExtension
{
    private DbContextOptionsExtensionInfo? _info;
    private string _hilo_table;

    /// <summary>
    /// Copies only the table name; the info object is rebuilt lazily for the copy.
    /// </summary>
    public SellaroMySqlExtension(SellaroMySqlExtension sellaroMySqlExtension)
    {
        _hilo_table = sellaroMySqlExtension._hilo_table;
    }

    public SellaroMySqlExtension()
    {
        _hilo_table = "hilo_generator";
    }

    public void ApplyServices(IServiceCollection services)
    {
        // TryAdd keeps any existing selector registration, so this only fills the slot when none
        // is present.
        new EntityFrameworkRelationalServicesBuilder(services)
        .TryAdd<
            Microsoft.EntityFrameworkCore.ValueGeneration.IValueGeneratorSelector,
            MySqlValueGeneratorSelector
        >()
        .TryAddProviderSpecificServices(b => { });
    }

    public void Validate(IDbContextOptions options)
    {
    }

    public string HiloTableName => _hilo_table;

    public DbContextOptionsExtensionInfo Info =>
        _info ?? (_info = new SellaroMySqlExtensionInfo(this));

    /// <summary>
    /// Returns a changed copy and leaves this instance untouched, so options already built keep
    /// their old value.
    /// </summary>
    public SellaroMySqlExtension WithHiloTableName(string hilo_table)
    {
        var clone = Clone();
        clone._hilo_table = hilo_table;
        return clone;
    }

    private SellaroMySqlExtension Clone() => new SellaroMySqlExtension(this);

    public static SellaroMySqlExtension GetOrCreateExtension(DbContextOptionsBuilder optionsBuilder) =>
            optionsBuilder.Options.FindExtension<SellaroMySqlExtension>()
            ?? new SellaroMySqlExtension();
}
