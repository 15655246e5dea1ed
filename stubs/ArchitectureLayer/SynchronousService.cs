// Stand-in for the host framework: the base of every synchronous service (BeforeExecute, DoExecute, EndExecute).
namespace ArchitectureLayer.Services
{
    public abstract class SynchronousService
    {
        #region Fields

        protected Kernel kernel;

        /// <summary>
        /// Set by a service that wants to stop; reset at each Execute.
        /// </summary>
        protected bool _canceled;

        private readonly IServiceOwner owner;

        #endregion

        #region Constructor

        protected SynchronousService(string id, IServiceOwner owner)
        {
            this.Id = id;
            this.owner = owner;
            this.kernel = owner.Kernel;
        }

        #endregion

        #region Properties

        public string Id { get; }

        #endregion

        #region Hooks

        public virtual bool BeforeExecute()
        {
            return true;
        }

        protected virtual object[] DoExecute(params object[] arguments)
        {
            return null;
        }

        public virtual void EndExecute()
        {
        }

        #endregion

        #region Execution

        public object[] Execute(params object[] arguments)
        {
            this._canceled = false;
            object[] result = null;
            if (this.BeforeExecute())
            {
                try
                {
                    result = this.DoExecute(arguments);
                }
                finally
                {
                    this.EndExecute();
                }
            }
            return result;
        }

        #endregion
    }
}
