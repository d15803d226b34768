/*
 * Detects failed repositories in apt update output. The constructor reduces the given repository
 * lines to their http and https URLs. ValidateAptUpdateOutput throws when the output contains an
 * "Err:" line with a number followed by one of those URLs.
 */
using NLog;
using LanroLia.Utils.Extensions;
using LanroLia.Utils.Linux;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LanroLia.Platform.Plugin.UpdateManager.Validators
{
    public class AptOutputValidator
    {
        private const string AptUpdateRepoErrorTemplate = @"Err:\d+ {0}";
        private const string AptUpdateExceptionMessage = "Some index files failed to download. They have been ignored, or old ones used instead.";

        private List<string> _repositories;

        private ILogger _logger = LogManager.GetCurrentClassLogger();
        
        public AptOutputValidator(List<string> repositories)
        {
            // Each entry is split on spaces and only URL tokens are kept, with trailing slashes
            // trimmed so a URL written with or without one is found the same way; a null list
            // stays null.
            this._repositories = repositories?.SelectMany(r => r.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                .Where(r => r.StartsWith("https://") || r.StartsWith("http://"))
                .Select(r => r.TrimEnd('/')).ToList();

        }

        public void ValidateAptUpdateOutput(string output)
        {
            _logger.Info("apt update output: " + Environment.NewLine + output);

            // With no repositories or empty output there is nothing to match, and the method
            // returns without throwing.
            if (_repositories.IsNullOrEmpty() || string.IsNullOrEmpty(output))
            {
                return;
            }

            foreach (var repo in _repositories)
            {
                // The URL is escaped so its dots and other symbols match literally after "Err:"
                // and the number.
                Regex repoErrorRegex = new Regex(string.Format(AptUpdateRepoErrorTemplate, Regex.Escape(repo)));
                if (repoErrorRegex.Match(output).Success)
                {
                    _logger.Error("apt update is failed for repositories " + repo);
                    // The first repository found with an error line throws; the ones after it are
                    // not checked.
                    throw new BashExecuteCommandException(AptUpdateExceptionMessage);
                }
            }
        }
    }
}
