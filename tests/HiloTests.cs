/*
 * Checks the hilo key extensions against a live MySQL database: how the options are registered,
 * the annotations UseHilo writes, and the keys handed out on add and save. The third test rebuilds
 * the database, then runs three contexts in turn, each relying on the counter rows the one before
 * left behind.
 */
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
        // Builder already calls UseMySqlExtensions once, so this is a second call, now with
        // another table name.
        var builder = ShopContext.Builder().UseMySqlExtensions("other_table");

        Assert.Single(builder.Options.Extensions.OfType<SellaroMySqlExtension>());
        using var context = new ShopContext(builder.Options);
        Assert.IsType<MySqlValueGeneratorSelector>(context.GetService<IValueGeneratorSelector>());
    }

    [Fact]
    public void UseHiloStoresTheNameOrFallsBackToTheEntityClassName()
    {
        var modelBuilder = new ModelBuilder();
        // A blank name is expected to fall back to the class name, while Parcel, given no size,
        // gets the default block of 10.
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
            context.Database.ExecuteSqlRaw("CREATE TABLE hilo_custom LIKE hilo_generator");

            // Eleven orders with the default block of 10 need a second block; keys are assigned
            // while the entities are added.
            var orders = Enumerable.Range(0, 11).Select(_ => new Order()).ToList();
            context.Orders.AddRange(orders);
            // Fetching a block must leave the context's connection closed again.
            Assert.Equal(ConnectionState.Closed, context.Database.GetDbConnection().State);
            context.Notes.AddRange(new Note(), new Note());
            context.SaveChanges();

            Assert.Equal(Enumerable.Range(1, 11).Select(i => (long)i), orders.Select(o => o.Id));
            Assert.Equal(11, Counter(context, "Order"));
        }

        using (var context = ShopContext.Create())
        {
            // Parcels take blocks of 20, fetched while the context's own transaction is open.
            using var transaction = context.Database.BeginTransaction();
            var order = new Order();
            var parcels = Enumerable.Range(0, 21).Select(_ => new Parcel()).ToList();
            context.AddRange(order, new Note());
            context.AddRange(parcels);
            context.SaveChanges();
            transaction.Commit();

            // A fresh context continues from the stored counter, so the order gets 12 instead of
            // starting again at 1.
            Assert.Equal(12, order.Id);
            Assert.Equal(Enumerable.Range(1, 21).Select(i => (long)i), parcels.Select(p => p.Id));
            Assert.Equal(21, Counter(context, "other"));
            // Notes take database-generated keys: two from the first context and one from this one
            // give 1, 2, 3.
            Assert.Equal(new long[] { 1, 2, 3 }, context.Notes.OrderBy(n => n.Id).Select(n => n.Id).ToArray());
        }

        // hilo_custom was created LIKE hilo_generator, which copies no rows, so its counter starts
        // fresh and Add alone already yields key 1.
        using (var context = new ShopContext(ShopContext.Builder().UseMySqlExtensions("hilo_custom").Options))
        {
            var order = context.Add(new Order()).Entity;

            Assert.Equal(1, order.Id);
        }
    }

    private static long Counter(ShopContext context, string name) =>
        context.Database.SqlQuery<long>($"SELECT value AS Value FROM hilo_generator WHERE name = {name}").Single();
}
