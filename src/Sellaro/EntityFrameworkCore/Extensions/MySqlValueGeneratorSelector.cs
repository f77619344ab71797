/*
 * Chooses a value generator per property: properties carrying a hi/lo name get a MySQL-backed
 * hi/lo generator, and all others fall through to the standard relational choice.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Sellaro.EntityFrameworkCore.Extensions.Utilities;

namespace Sellaro.EntityFrameworkCore.Extensions;

public class MySqlValueGeneratorSelector(
    IRelationalConnection connection,
    IDbContextOptions options,
    ValueGeneratorSelectorDependencies dependencies) : RelationalValueGeneratorSelector(dependencies)
{
    private readonly IRelationalConnection _connection = connection;
    private readonly string _hiloTable = options.FindExtension<SellaroMySqlExtension>()!.HiloTableName;

    public override ValueGenerator Create(IProperty property, ITypeBase typeBase)
    {

        var name = property.GetHiloName();

        if (name is not null)
        {
            // Each generator gets its own block state, sized from the property's annotation.
            var state = new HiLoValueGeneratorState(property.GetHiloBlockSize());

            return new MySqlHiloGenerator(_connection, _hiloTable, name, property.GetHiloBlockSize(), state);
        }
        return base.Create(property, typeBase);
    }
}
