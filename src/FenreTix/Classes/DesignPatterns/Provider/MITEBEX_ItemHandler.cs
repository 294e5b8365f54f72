using System;
using System.Runtime.InteropServices;
using FenreTix.Classes.Codes;
using FenreTix.Classes.DesignPatterns.Factory;
using FenreTix.Classes.Security;
using FenreTix.Classes.Utils;

namespace FenreTix.Classes.DesignPatterns.Provider
{
    /// <summary>
    /// Item handler of a <see cref="MITEBEX_Provider"/>. A flushed instance is reloaded through
    /// the owner by code on the next use; a deleted one is gone.
    /// </summary>
    [ComVisible(true)]
    public class MITEBEX_ItemHandler : MITEBEX_IItemHandler
    {
        private readonly MITEBEX_Provider _owner;
        private MITEBEX_ICode _code;
        private readonly MITEBEX_IAbstractFactory _creatorFactory;
        private readonly MITEBEX_IItemHandlerEvaluator _evaluator;
        private MITEBEX_IFactoryGeneratedObject _instance;
        private DateTime _lastAccess = DateTime.Now;
        private bool _deleted;

        public MITEBEX_ItemHandler(MITEBEX_Provider owner, MITEBEX_IFactoryGeneratedObject item, MITEBEX_CacheBehaviour cacheBehaviour, MITEBEX_IItemHandlerEvaluator evaluator)
        {
            if (owner == null)
            {
                throw new MITEBEX_ArgumentNullException(928L, "owner", "Cannot create an item handler without its provider");
            }
            if (item == null)
            {
                throw new MITEBEX_ArgumentNullException(929L, "item", "Cannot create an item handler for a null item");
            }
            _owner = owner;
            _instance = item;
            _code = item.Code;
            _creatorFactory = item.CreatorFactory;
            _evaluator = evaluator ?? new MITEBEX_ItemHandlerEvaluator();
            // The item saves, loads and deletes itself through its handler's factory
            item.ParentItemHandler = this;
        }

        /// <summary>
        /// The code of the live instance (an item filled from XML after the handler was made
        /// takes its code from there), or the last one known once flushed
        /// </summary>
        public MITEBEX_ICode Code
        {
            get { return _instance != null ? _instance.Code : _code; }
        }

        public MITEBEX_IFactoryGeneratedObject DynamicReference
        {
            get
            {
                if (_deleted)
                {
                    return null;
                }
                if (_instance == null)
                {
                    _instance = _owner.GetNewItemInstanceFromKey(_code, MITEBEX_IdentityProfile.CreateSuperAdministrator());
                    _instance.ParentItemHandler = this;
                }
                _lastAccess = DateTime.Now;
                return _instance;
            }
        }

        public MITEBEX_IAbstractFactory CreatorFactory
        {
            get { return _creatorFactory; }
        }

        public bool IsInstanceDeleted
        {
            get { return _deleted; }
        }

        public bool CandidateForFlush
        {
            get { return _instance != null && _evaluator.IsCandidateForFlush(_lastAccess); }
        }

        public void Flush()
        {
            _code = Code;
            _instance = null;
        }

        public void NotifyDeletion()
        {
            _code = Code;
            _deleted = true;
            _instance = null;
        }

        /// <summary>
        /// True when the handler holds an item that is not deleted
        /// </summary>
        public static bool SafeCheck(MITEBEX_IItemHandler handler)
        {
            return handler != null && !handler.IsInstanceDeleted && handler.DynamicReference != null;
        }

        public override string ToString()
        {
            return "Item handler '" + _code + "'" + (_deleted ? " (deleted)" : string.Empty);
        }
    }
}
