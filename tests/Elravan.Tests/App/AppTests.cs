/*
 * Starts the app in an empty temporary folder and checks its startup text. It then builds every
 * public, concrete Page type in the app's assembly and collects each failure as "Name: exception",
 * so one assertion reports them all. Create picks the constructor with the fewest parameters, and
 * Empty supplies each argument that has no declared default.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FormsPlatform;
using Elravan.Mobile;
using Xamarin.Forms;
using Xunit;

namespace Elravan.Tests.App
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, which this class needs because it sets
    /// Application.Current and Settings.
    /// </summary>
    [Collection("Phone")]
    public class AppTests
    {
        [Fact]
        public void AppShowsStartupPageAndBuildsEveryPage()
        {
            Phone.Init();
            Settings.UserPath = Settings.EBookPath = Directory.CreateTempSubdirectory("app").FullName;
            var app = new Mobile.App();
            Application.Current = app;
            Phone.Pump();
            Assert.Contains("Initializing (please wait)...", Screen.Text());

            // IsPublic is false for nested types, so only top-level public pages are built.
            var failures = typeof(Mobile.App).Assembly.GetTypes()
                .Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && t.IsPublic)
                .Select(t => (t, error: Create(t)))
                .Where(r => r.error != null)
                .Select(r => $"{r.t.Name}: {r.error}")
                .ToList();
            Assert.Empty(failures);
        }

        /// <summary>Creates the page by its shortest constructor, each argument a new empty item of its type.</summary>
        static string Create(Type type)
        {
            var ctor = type.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
            try
            {
                ctor.Invoke(ctor.GetParameters().Select(p => p.HasDefaultValue ? p.DefaultValue : Empty(p.ParameterType)).ToArray());
                Phone.Pump();
                return null;
            }
            catch (TargetInvocationException e)
            {
                return e.InnerException.GetType().Name + " " + e.InnerException.Message;
            }
        }

        static object Empty(Type type)
        {
            // Value types get their default and arrays come back empty. Any other type gets the
            // first type assignable to it that has a parameterless constructor, trying the type
            // itself before the types of Elravan assemblies, or null if there is none. A string
            // has no parameterless constructor and no subtypes, so it becomes null.
            if (type.IsValueType)
                return Activator.CreateInstance(type);
            if (type.IsArray)
                return Array.CreateInstance(type.GetElementType(), 0);
            var concrete = new[] { type }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("Elravan")).SelectMany(a => a.GetTypes()))
                .FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null);
            return concrete == null ? null : Activator.CreateInstance(concrete);
        }
    }
}
