/*
 * Bundles a client connection, a federated view and a set of model id strings into one read-only
 * object, so the three can be passed together as a single argument; the set is held by reference,
 * not copied.
 */
using System;
using System.Collections.Generic;
using Assemble.Api;
using Assemble.Public.Data.Projects;

namespace Assemble.Desktop.Common.Models
{
    internal class LoadHoopsViewControlParams
    {
        private readonly AssembleClient _client;
        private readonly FederatedView _federatedView;
        private readonly HashSet<String> _modelIds;

        public LoadHoopsViewControlParams(AssembleClient ac, FederatedView fw, HashSet<String> modelIds)
        {
            _client = ac;
            _federatedView = fw;
            _modelIds = modelIds;
        }

        public AssembleClient Client => _client;
        public FederatedView FederatedView => _federatedView;
        public HashSet<String> ModelIds => _modelIds;
    }
}
