// Saves a few orders whose keys come from the hilo_generator row "Order", then prints the ids
// and the counter row.
using Microsoft.EntityFrameworkCore;
using Sellaro.EntityFrameworkCore.Extensions.Utilities;

var connectionString = Environment.GetEnvironmentVariable("HILO_CONNECTION")
    ?? "Server=127.0.0.1;Port=3307;Database=hilo;User=hilo;Password=hilo;Allow User Variables=true";

using var context = new ShopContext(connectionString);
// EnsureDeleted drops the whole database, so the script must run after EnsureCreated;
// EnsureCreated makes only the model's tables, and the script supplies hilo_generator, which key
// generation and the final query read.
context.Database.EnsureDeleted();
context.Database.EnsureCreated();
context.Database.ExecuteSqlRaw(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "hilo_generator.sql")));

var orders = Enumerable.Range(0, 3).Select(_ => new Order()).ToList();
context.Orders.AddRange(orders);
context.SaveChanges();

Console.WriteLine($"order ids: {string.Join(", ", orders.Select(o => o.Id))}");
// SqlQuery for a scalar type reads a column named Value, hence the alias; the interpolated name is
// sent as a parameter, not spliced into the SQL.
var counter = context.Database.SqlQuery<long>($"SELECT value AS Value FROM hilo_generator WHERE name = {"Order"}").Single();
Console.WriteLine($"hilo_generator row Order: {counter}");

public class Order { public long Id { get; set; } }

public class ShopContext(string connectionString) : DbContext
{
    public DbSet<Order> Orders => Set<Order>();

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) => optionsBuilder
        .UseMySql(connectionString, ServerVersion.AutoDetect(connectionString))
        .UseMySqlExtensions();

    /// <summary>
    /// With no arguments the counter row is named after the entity class, here "Order".
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder) =>
        modelBuilder.Entity<Order>().Property(o => o.Id).UseHilo();
}
