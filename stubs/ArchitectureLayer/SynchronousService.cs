// Stand-in for the host framework: the base of every synchronous service (BeforeExecute, DoExecute, EndExecute).
namespace ArchitectureLayer.Services
{
    /// <summary>
    /// A service run synchronously by the host: Execute runs BeforeExecute, DoExecute and EndExecute.
    /// </summary>
    public abstract class SynchronousService
    {
        #region Fields

        /// <summary>
        /// The kernel of the owner.
        /// </summary>
        protected Kernel kernel;

        /// <summary>
        /// Set by a service that wants to stop; reset at each Execute.
        /// </summary>
        protected bool _canceled;

        /// <summary>
        /// The owner the service was created for.
        /// </summary>
        private readonly IServiceOwner owner;

        #endregion

        #region Constructor

        /// <summary>
        /// Stores the id and the owner, and takes the owner's kernel.
        /// </summary>
        protected SynchronousService(string id, IServiceOwner owner)
        {
            this.Id = id;
            this.owner = owner;
            this.kernel = owner.Kernel;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The service id.
        /// </summary>
        public string Id { get; }

        #endregion

        #region Hooks

        /// <summary>
        /// Runs before DoExecute; false skips the execution.
        /// </summary>
        public virtual bool BeforeExecute()
        {
            return true;
        }

        /// <summary>
        /// The work of the service.
        /// </summary>
        protected virtual object[] DoExecute(params object[] arguments)
        {
            return null;
        }

        /// <summary>
        /// Runs after DoExecute (the host's hook).
        /// </summary>
        public virtual void EndExecute()
        {
        }

        #endregion

        #region Execution

        /// <summary>
        /// Runs the service: BeforeExecute, then DoExecute and EndExecute when it agreed.
        /// </summary>
        /// <returns>DoExecute's result, or null when BeforeExecute answered false</returns>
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
