/*
 * Gets new hi/lo blocks from a MySQL counter row; the EF Core base hands out IDs from the current
 * block and calls GetNewLowValue when that block is used up.
 */
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using System.Data;
using System.Data.Common;

namespace Sellaro.EntityFrameworkCore.Extensions;

public class MySqlHiloGenerator(
    IRelationalConnection connection,
    string hiloTable,
    string hiloKey,
    int blockSize,
    HiLoValueGeneratorState generatorState) : HiLoValueGenerator<long>(generatorState)
{
    private readonly IRelationalConnection _connection = connection;
    private readonly string _hiloTable = hiloTable;
    private readonly string _hiloKey = hiloKey;
    private readonly int _blockSize = blockSize;

    /// <summary>
    /// Left false, so generated keys are final values, not temporary ones.
    /// </summary>
    public override bool GeneratesTemporaryValues { get; }

    protected override long GetNewLowValue()
    {
        // For a new key the row is inserted at 1; for an existing key the block size (10 by default) is added and the sum
        // returned, so successive calls give 1, 11, 21.
        var sql = $"set @value = 1; INSERT INTO {_hiloTable} (name, value) VALUES(@hiloKey, @value) ON DUPLICATE KEY UPDATE value = @value := value + @blockSize; select @value";

        // A copy of the context's connection, so an open connection or transaction of the context
        // is left alone and the counter change commits at once.
        using var conn = (DbConnection)((ICloneable)_connection.DbConnection).Clone();
        try
        {
            using var cmd = conn.CreateCommand();
            conn.Open();

            cmd.CommandText = sql;
            var keyParameter = cmd.CreateParameter();
            keyParameter.ParameterName = "@hiloKey";
            keyParameter.Value = _hiloKey;
            cmd.Parameters.Add(keyParameter);
            var blockSizeParameter = cmd.CreateParameter();
            blockSizeParameter.ParameterName = "@blockSize";
            blockSizeParameter.Value = _blockSize;
            cmd.Parameters.Add(blockSizeParameter);
            return Convert.ToInt64(cmd.ExecuteScalar());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }
}
