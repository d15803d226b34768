/*
 * Holds fixed user-facing message texts. The generic failure text is built at compile time from
 * the support-bundle hint, so changing the hint changes both messages.
 */
namespace LanroLia.Platform.Plugin.UpdateManager
{
    class ErrorMessages
    {
        public const string DOWNLOAD_LOGS_ERR_MSG = "For detailed information, download the Support bundle and check the Update Manager logs.";
        public const string OPERATION_FAILED_ERR_MSG = $"An unexpected error has occurred. {DOWNLOAD_LOGS_ERR_MSG}";
        public const string CHECK_PACKAGES_ERROR_MSG = "Failed to update package info.";
        public const string UPDATE_COMPLETED_REBOOT_TRIGGERED_ERROR_MSG = "The update has been completed. The appliance reboot is triggered. Please close and reopen the page then try to login after a few minutes.";
    }
}
