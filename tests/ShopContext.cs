/*
 * Builds the test model and its options: Builder hands out an unbuilt options builder with MySQL
 * and the extensions set up, and Create turns that default into a context.
 */
using Microsoft.EntityFrameworkCore;
using Sellaro.EntityFrameworkCore.Extensions.Utilities;

namespace Sellaro.EntityFrameworkCore.Extensions.Tests;

public class Order { public long Id { get; set; } }

public class Parcel { public long Id { get; set; } }

public class Note { public long Id { get; set; } }

/// <summary>
/// Orders use the entity-named counter row, parcels the row "other", notes AUTO_INCREMENT.
/// </summary>
public class ShopContext(DbContextOptions options) : DbContext(options)
{
    public static readonly string ConnectionString = Environment.GetEnvironmentVariable("HILO_CONNECTION")
        ?? "Server=127.0.0.1;Port=3307;Database=hilo;User=hilo;Password=hilo;Allow User Variables=true";

    /// <summary>
    /// Static, so the server is contacted once to detect its version, on first use of ShopContext.
    /// </summary>
    private static readonly ServerVersion Version = ServerVersion.AutoDetect(ConnectionString);

    /// <summary>
    /// Returns a new builder on each call, so a test can chain more options onto it without
    /// affecting other tests.
    /// </summary>
    public static DbContextOptionsBuilder Builder() => new DbContextOptionsBuilder<ShopContext>()
        .UseMySql(ConnectionString, Version)
        .UseMySqlExtensions();

    public static ShopContext Create() => new(Builder().Options);

    public DbSet<Order> Orders => Set<Order>();
    public DbSet<Note> Notes => Set<Note>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Order>().Property(o => o.Id).UseHilo();
        modelBuilder.Entity<Parcel>().Property(p => p.Id).UseHilo("other", 20);
    }
}
