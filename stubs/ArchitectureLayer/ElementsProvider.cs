// Stand-in for the host framework: the elements provider, which finds the host's bricks by path.
using System.Collections.Generic;
using System.Linq;

namespace ArchitectureLayer.Services
{
    public class ElementsProvider
    {
        #region Fields

        private readonly List<string> paths = new List<string>();

        private readonly Dictionary<string, object> elements = new Dictionary<string, object>();

        #endregion

        #region Methods

        public void Register(string path, object element)
        {
            if (!this.elements.ContainsKey(path))
            {
                this.paths.Add(path);
            }
            this.elements[path] = element;
        }

        public T GetElement<T>(string path) where T : class
        {
            object element;
            return this.elements.TryGetValue(path, out element) ? element as T : null;
        }

        public IList<T> GetElements<T>()
        {
            return this.paths.Select(p => this.elements[p]).OfType<T>().ToList();
        }

        #endregion
    }
}
