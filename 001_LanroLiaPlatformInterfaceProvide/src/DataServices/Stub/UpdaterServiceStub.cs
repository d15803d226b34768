/*
 * Answers updater requests from stub data without contacting any real updater. Package lists,
 * state and progress are read from stub data items by key, while check and update calls report
 * success right away with an empty error message.
 */
using LanroLia.Common;
using LanroLia.Common.InterfaceProvider.Rest.DataServices.Stub;
using LanroLia.Common.InterfaceProvider.Rest.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models;
using LanroLia.Platform.InterfaceProvider.UpdateManager.Models.Models;
using System;

namespace LanroLia.Platform.InterfaceProvider.UpdateManager.DataServices.Stub
{
    public class UpdaterServiceStub : StubDataService, IUpdaterService
    {
        /// <summary>
        /// The base receives null for both the platform and the stub data provider.
        /// </summary>
        public UpdaterServiceStub()
            : base(null, null)
        {
        }

        public UpdatePackageCollectionModel GetPackages()
        {
            return GetDataItem<UpdatePackageCollectionModel>("packages");
        }

        public CommandResult CheckPackages()
        {
            // Nothing is checked; a fixed success result is returned.
            return new CommandResult { IsSuccess = true, ErrorMessage = string.Empty };
        }

        public CommandResult UpdatePackages(UpdatePackagesSettingsModel updatePackagesSettingsModel)
        {
            return new CommandResult { IsSuccess = true, ErrorMessage = string.Empty };
        }
        public UpdatePackageCollectionModel GetPackagesV1()
        {
            throw new NotImplementedException();
        }

        public AsyncResult CheckPackagesV1()
        {
            throw new NotImplementedException();
        }

        public AsyncResult UpdatePackagesV1(UpdatePackagesSettingsModel updatePackagesSettingsModel)
        {
            throw new NotImplementedException();
        }

        public CommandResult CheckUpdatersAvailableVersions()        
        {
            return new CommandResult { IsSuccess = true, ErrorMessage = string.Empty };
        }

        public StateModel GetState()
        {
            // Only State is copied into a new model, so other fields of the stored item are not
            // returned; a null item makes reading State throw.
            var result = GetDataItem<StateModel>("state");
            return new StateModel
            {
                State = result.State
            };
        }

        public ProgressModel GetProgress()
        {
            // Only PercentComplete and State are copied from the stored progress item into a new
            // model.
            var result = GetDataItem<ProgressModel>("progress");
            return new ProgressModel
            {
                PercentComplete = result.PercentComplete,
                State = result.State
            };
        }
    }
}
