/*
 * A service type the runner can host: the service class and its endpoint contracts.
 */
using System;
using System.Collections.Generic;

namespace ZalnoTo.lanteTor.SiLAServiceRunner
{
    public class AvailableServiceType
    {
        public Type ServiceType { get; private set; }

        /// <summary>
        /// Contract of each endpoint, keyed by its path below the base URI ("" is the base URI).
        /// </summary>
        public SortedList<string, Type> ServiceEndpointList { get; private set; }

        public AvailableServiceType(Type serviceType, SortedList<string, Type> serviceEndpointList)
        {
            ServiceType = serviceType;
            ServiceEndpointList = serviceEndpointList;
        }
    }
}
