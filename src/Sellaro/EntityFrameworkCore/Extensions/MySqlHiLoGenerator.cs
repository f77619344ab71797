/*
 * Gets new hi/lo blocks from a MySQL counter row; the EF Core base hands out IDs from the current
 * block and calls GetNewLowValue when that block is used up.
 */
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using System.Data;

namespace Sellaro.EntityFrameworkCore.Extensions;

public class MySqlHiloGenerator(
    IRelationalConnection connection,
    string hiloKey,
    HiLoValueGeneratorState generatorState) : HiLoValueGenerator<long>(generatorState)
{
    private readonly IRelationalConnection _connection = connection;
    private readonly string _hiloKey = hiloKey;

    /// <summary>
    /// Left false, so generated keys are final values, not temporary ones.
    /// </summary>
    public override bool GeneratesTemporaryValues { get; }

    protected override long GetNewLowValue()
    {
        // For a new key the row is inserted at 1; for an existing key 10 is added and the sum
        // returned, so successive calls give 1, 11, 21.
        var sql = @"set @value = 1; INSERT INTO hilo_generator (name, value) VALUES(@hiloKey, @value) ON DUPLICATE KEY UPDATE value = @value := value +10; select @value";

        var conn = _connection.DbConnection;
        try
        {
            var cmd = conn.CreateCommand();
            conn.Open();

            cmd.CommandText = sql;
            var keyParameter = cmd.CreateParameter();
            keyParameter.ParameterName = "@hiloKey";
            keyParameter.Value = _hiloKey;
            cmd.Parameters.Add(keyParameter);
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
}
