using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.ValueGeneration;
using Sellaro.EntityFrameworkCore.Extensions.Utilities;
using System.Data;
using Xunit;

namespace Sellaro.EntityFrameworkCore.Extensions.Tests;

public class HiloTests
{
    [Fact]
    public void UseMySqlExtensionsTwiceKeepsOneExtensionAndSwapsTheSelector()
    {
        var builder = ShopContext.Builder().UseMySqlExtensions("other_table");

        Assert.Single(builder.Options.Extensions.OfType<SellaroMySqlExtension>());
        using var context = new ShopContext(builder.Options);
        Assert.IsType<MySqlValueGeneratorSelector>(context.GetService<IValueGeneratorSelector>());
    }

    [Fact]
    public void UseHiloStoresTheNameOrFallsBackToTheEntityClassName()
    {
        var modelBuilder = new ModelBuilder();
        modelBuilder.Entity<Order>().Property(o => o.Id).UseHilo(" ", 20);
        modelBuilder.Entity<Parcel>().Property(p => p.Id).UseHilo("other");

        var order = modelBuilder.Model.FindEntityType(typeof(Order))!.FindProperty("Id")!;
        var parcel = modelBuilder.Model.FindEntityType(typeof(Parcel))!.FindProperty("Id")!;
        Assert.Equal("Order", order["hilo:name"]);
        Assert.Equal(20, order["hilo:blocksize"]);
        Assert.Equal("other", parcel["hilo:name"]);
        Assert.Equal(10, parcel["hilo:blocksize"]);
    }

    [Fact]
    public void SavingTakesKeysInBlocksFromTheCounterRowOfEachName()
    {
        using (var context = ShopContext.Create())
        {
            context.Database.EnsureDeleted();
            context.Database.EnsureCreated();
            context.Database.ExecuteSqlRaw(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "hilo_generator.sql")));

            var orders = Enumerable.Range(0, 11).Select(_ => new Order()).ToList();
            context.Orders.AddRange(orders);
            Assert.Equal(ConnectionState.Closed, context.Database.GetDbConnection().State);
            context.Notes.AddRange(new Note(), new Note());
            context.SaveChanges();

            Assert.Equal(Enumerable.Range(1, 11).Select(i => (long)i), orders.Select(o => o.Id));
            Assert.Equal(11, Counter(context, "Order"));
        }

        using (var context = ShopContext.Create())
        {
            var order = new Order();
            var parcel = new Parcel();
            context.AddRange(order, parcel, new Note());
            context.SaveChanges();

            Assert.Equal(12, order.Id);
            Assert.Equal(1, parcel.Id);
            Assert.Equal(1, Counter(context, "other"));
            Assert.Equal(new long[] { 1, 2, 3 }, context.Notes.OrderBy(n => n.Id).Select(n => n.Id).ToArray());
        }
    }

    private static long Counter(ShopContext context, string name) =>
        context.Database.SqlQuery<long>($"SELECT value AS Value FROM hilo_generator WHERE name = {name}").Single();
}
