/*
 * These two EventArgs types pass a requested name to an event handler and give the handler a slot
 * for the object it creates: a custom Restriction or an ISignatureProvider. The name is fixed at
 * construction, and a null name is rejected. The result property stays null until a handler sets
 * it.
 */
using System;

namespace Torsavex.Licensing
{
    public class CreateCustomRestrictionEventArgs : EventArgs
    {
        #region -- Private variables --

        private string _restrictionName;
        private Restriction _restriction;

        #endregion

        #region -- Properties --

        public string RestrictionName => _restrictionName;

        /// <summary>
        /// The handler sets this to return the restriction it built for RestrictionName. If no
        /// handler sets it, it stays null.
        /// </summary>
        public Restriction Restriction
        {
            get => _restriction;
            set => _restriction = value;
        }

        #endregion

        #region -- Constructors --

        public CreateCustomRestrictionEventArgs(string restrictionName)
        {
            if (restrictionName == null)
                throw new ArgumentNullException(nameof(restrictionName), "Restriction type must not be null");
            _restrictionName = restrictionName;
        }

        #endregion
    }

    public class CreateCustomSignatureProviderEventArgs : EventArgs
    {
        #region -- Private variables --

        private string _algorithmName;
        private ISignatureProvider _signatureProvider;

        #endregion

        #region -- Properties --

        public string AlgorithmName => _algorithmName;

        /// <summary>
        /// The handler sets this to supply a provider for AlgorithmName. If no handler sets it, it
        /// stays null.
        /// </summary>
        public ISignatureProvider SignatureProvider
        {
            get => _signatureProvider;
            set => _signatureProvider = value;
        }

        #endregion

        #region -- Constructors --

        public CreateCustomSignatureProviderEventArgs(string algorithmName)
        {
            if (algorithmName == null)
                throw new ArgumentNullException(nameof(algorithmName), "Algorithm name must not be null");
            _algorithmName = algorithmName;
        }

        #endregion
    }
}
