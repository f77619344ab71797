using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Microsoft.Extensions.DependencyInjection;


namespace Sellaro.EntityFrameworkCore.Extensions;

public class SellaroMySqlExtension : IDbContextOptionsExtension
{
    private DbContextOptionsExtensionInfo? _info;

    private string _hilo_table;

    /// <summary>
    /// Copies only the table name; _info stays null so the copy builds its own Info.
    /// </summary>
    public SellaroMySqlExtension(SellaroMySqlExtension sellaroMySqlExtension)
    {
        _hilo_table = sellaroMySqlExtension._hilo_table;
    }
    public SellaroMySqlExtension()
    {
        _hilo_table = "hilo_generator";
    }
    /// <summary>
    /// TryAdd leaves any selector registered earlier in place.
    /// </summary>
    public void ApplyServices(IServiceCollection services)
    => new EntityFrameworkRelationalServicesBuilder(services)
            .TryAdd<IValueGeneratorSelector, MySqlValueGeneratorSelector>()
            .TryAddProviderSpecificServices(b => { });

    public void Validate(IDbContextOptions options)
    {
    }

    public DbContextOptionsExtensionInfo Info
    => _info ?? (_info = new SellaroMySqlExtensionInfo(this));

    /// <summary>
    /// Returns a copy, so an extension already held by built options keeps its old table name.
    /// </summary>
    public SellaroMySqlExtension WithHiloTableName(string hilo_table)
    {
        var clone = Clone();

        clone._hilo_table = hilo_table;

        return clone;
    }

    private SellaroMySqlExtension Clone()
    => new SellaroMySqlExtension(this);

    /// <summary>
    /// A new default instance is not added to the builder here.
    /// </summary>
    public static SellaroMySqlExtension GetOrCreateExtension(DbContextOptionsBuilder optionsBuilder)
    => optionsBuilder.Options.FindExtension<SellaroMySqlExtension>()
        ?? new SellaroMySqlExtension();
}
