// Stand-in for the host framework: the elements provider, which finds the host's bricks by path.
using System.Collections.Generic;
using System.Linq;

namespace ArchitectureLayer.Services
{
    /// <summary>
    /// The elements registered by the host, by path, in registration order.
    /// </summary>
    public class ElementsProvider
    {
        #region Fields

        /// <summary>
        /// Registered paths, in registration order.
        /// </summary>
        private readonly List<string> paths = new List<string>();

        /// <summary>
        /// Registered elements by path.
        /// </summary>
        private readonly Dictionary<string, object> elements = new Dictionary<string, object>();

        #endregion

        #region Methods

        /// <summary>
        /// Registers an element at a path (host side); a second registration replaces the first.
        /// </summary>
        public void Register(string path, object element)
        {
            if (!this.elements.ContainsKey(path))
            {
                this.paths.Add(path);
            }
            this.elements[path] = element;
        }

        /// <summary>
        /// The element registered at the path as a T, or null.
        /// </summary>
        public T GetElement<T>(string path) where T : class
        {
            object element;
            return this.elements.TryGetValue(path, out element) ? element as T : null;
        }

        /// <summary>
        /// Every registered element that is a T, in registration order.
        /// </summary>
        public IList<T> GetElements<T>()
        {
            return this.paths.Select(p => this.elements[p]).OfType<T>().ToList();
        }

        #endregion
    }
}
