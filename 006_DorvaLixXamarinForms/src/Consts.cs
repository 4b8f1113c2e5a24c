using System.Threading.Tasks;

namespace DorvaLix.Xamarin.Forms
{
    public static class Consts
    {
        /// <summary>
        /// A convenience property which can be used to represent a trivially completed task.
        /// </summary>
        /// <remarks>
        /// If a <see cref="Task"/> has been completed, using this property will avoid the
        /// garbage collector from having to reclaim small amounts of memory each time
        /// an otherwise empty <see langword="async"/> method is executed.
        /// </remarks>
        public static readonly Task EmptyTask = Task.FromResult(0);

        /// <summary>
        /// Shared group name used when registering effects; changing it breaks effect lookups that
        /// use the old name.
        /// </summary>
        public const string EffectGroupName = "RALVIFEN";
    }
}
