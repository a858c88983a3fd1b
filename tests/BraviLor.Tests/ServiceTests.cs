/*
 * Runs the customer, favourites and e-mail services against the local listings API after a fresh
 * start with loaded settings. The tests check each call's success flag, the server's error text
 * and the favourites list as the server returns it after each change.
 */
using BraviLor.Scripts.Models;
using BraviLor.Scripts.Services;
using Xunit;

namespace BraviLor.Tests
{
    // The customer, favourites and e-mail services against the API replacement's state.
    public class ServiceTests
    {
        /// <summary>
        /// The API process is started once for the whole run and keeps its customers between tests,
        /// so each test needs an address no earlier test used; the N format gives 32 hex digits
        /// with no hyphens.
        /// </summary>
        private static string NewEmail() => $"buyer{Guid.NewGuid():N}@example.com";

        /// <summary>
        /// The fresh start writes a settings file for development 1 with Key1 and the local API's
        /// URL; the settings service must report that it read it.
        /// </summary>
        private static void LoadSettings()
        {
            World.Fresh();
            Assert.True(World.Await(IoC.Resolve<SettingsService>().LoadSettings()));
        }

        [Fact]
        public void CreateCustomerSucceedsOnceAndFailsWithTheServersMessage()
        {
            LoadSettings();
            var customers = IoC.Resolve<ICustomerService>();
            var email = NewEmail();

            var created = World.Await(customers.CreateCustomer(email, "Ann", "Lee", Api.Key1));
            // The same address a second time must be refused, and the server's message must name
            // that address.
            var again = World.Await(customers.CreateCustomer(email, "Ann", "Lee", Api.Key1));

            Assert.True(created.IsSuccessful);
            Assert.False(again.IsSuccessful);
            Assert.Contains(email, again.ErrorMessage, StringComparison.OrdinalIgnoreCase);
            // A registration key the server does not know is refused with a message that names
            // Registration-Key.
            var unauthorised = World.Await(customers.CreateCustomer(NewEmail(), "Ann", "Lee", "wrong-key"));
            Assert.False(unauthorised.IsSuccessful);
            Assert.Contains("Registration-Key", unauthorised.ErrorMessage);
        }

        [Fact]
        public void FavouritesAreAddedRemovedAndCleared()
        {
            LoadSettings();
            var email = NewEmail();
            World.Await(IoC.Resolve<ICustomerService>().CreateCustomer(email, "Ann", "Lee", Api.Key1));
            var favourites = IoC.Resolve<IFavouritesService>();
            // Each call asks the server again, so every assertion below sees the stored list
            // rather than a cached one.
            List<int> Get() => World.Await(favourites.GetCustomerFavourites(email, Api.Key1)).Favourites;

            Assert.True(World.Await(favourites.AddPlotsToFavourites(email, new List<int> { 11, 12, 13 }, Api.Key1)));
            Assert.Equal(new[] { 11, 12, 13 }, Get());
            // Removing 12 from 11, 12, 13 must leave 11 and 13 in their original order.
            Assert.True(World.Await(favourites.RemovePlotsFromFavourites(email, new List<int> { 12 }, Api.Key1)));
            Assert.Equal(new[] { 11, 13 }, Get());
            Assert.True(World.Await(favourites.ClearFavourites(email, Api.Key1)));
            Assert.Empty(Get());
        }

        [Fact]
        public void FavouritesOfAnUnknownCustomerFail()
        {
            LoadSettings();
            var favourites = IoC.Resolve<IFavouritesService>();
            var email = NewEmail();

            // Adding favourites for an address never created returns false rather than throwing.
            Assert.False(World.Await(favourites.AddPlotsToFavourites(email, new List<int> { 11 }, Api.Key1)));
            // This task is not passed to World.Await, because that reads Result and would throw on
            // a faulted task. Frames run until the task completes, and then the fault is checked.
            var get = favourites.GetCustomerFavourites(email, Api.Key1);
            World.Run(() => get.IsCompleted);
            Assert.True(get.IsFaulted);
        }

        [Fact]
        public void EmailIsSentForPlotsAndForSitePlansAndRefusedForUnknownIds()
        {
            LoadSettings();
            var email = (SendEmailService)IoC.Resolve<ISendEmailService>();
            var development = new DevelopmentInfo { Id = 1, RegistrationKey = Api.Key1 };

            // The last argument is false for plot ids and true for site plan ids. Id 101 is
            // accepted only as a site plan and is refused when sent as a plot.
            Assert.True(World.Await(email.SendEmail(development, "buyer@example.com", "Ann", "Lee", new[] { 11, 12 }, false)));
            Assert.True(World.Await(email.SendEmail(development, "buyer@example.com", "Ann", "Lee", new[] { 101 }, true)));
            Assert.False(World.Await(email.SendEmail(development, "buyer@example.com", "Ann", "Lee", new[] { 101 }, false)));
        }
    }
}
