/*
 * Reads IoC's private static Registration dictionary by reflection and checks that each of its 28
 * types resolves to an object assignable to that type, whose class lives under a BraviLor.Scripts
 * namespace.
 */
using System.Collections;
using System.Reflection;
using BraviLor.Scripts.Core;
using Xunit;

namespace BraviLor.Tests
{
    // The join the whole app rests on: ServiceLocator registers the app's types and IoC builds them from the app's own classes.
    public class ServiceLocatorTests
    {
        [Fact]
        public void EveryRegisteredTypeResolvesIntoTheAppsOwnClassesAndViewModelsAreTransient()
        {
            World.Fresh();
            var registered = ((IDictionary)typeof(IoC).GetField("Registration", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!).Keys.Cast<Type>().ToList();

            Assert.Equal(28, registered.Count);
            foreach (var type in registered)
            {
                var resolved = IoC.Resolve(type);
                Assert.IsAssignableFrom(type, resolved);
                Assert.StartsWith("BraviLor.Scripts.", resolved.GetType().FullName);
            }
            // Two reads of the image container view model must give different objects, while two
            // reads of the plots service give the same one.
            Assert.NotSame(ServiceLocator.Instance.ImageContainerViewModel, ServiceLocator.Instance.ImageContainerViewModel);
            Assert.Same(ServiceLocator.Instance.GetPlotsService, ServiceLocator.Instance.GetPlotsService);
        }
    }
}
