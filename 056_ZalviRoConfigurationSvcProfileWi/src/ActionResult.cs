/*
 * Tallies the outcome of an operation as counts of successes and not-found items plus a list of
 * error messages. The error count is read from that list. Aggregate folds another result into this
 * one, so results for single items can be summed into a total.
 */
namespace ZalviRo.Configuration.SvcProfileWizard
{
    using System.Collections.Generic;

    internal class ActionResult
    {
        public List<string> _errors;

        public int SuccessCount { get; private set; }
        public int NotFoundCount { get; private set; }
        
        /// <summary>
        /// Derived from the list, so there is no separate counter to keep in step with AddError.
        /// </summary>
        public int ErrorCount { get { return _errors.Count; } }
        public IEnumerable<string> Errors { get { return _errors; } }

        public ActionResult()
        { 
            SuccessCount = 0;
            NotFoundCount = 0;
            _errors = new List<string>(); 
        }

        public void IncrementSuccess()
        {
            SuccessCount++;
        }

        public void IncrementNotFound()
        {
            NotFoundCount++;
        }

        public void AddError(string message)
        {
            _errors.Add(message);
        }

        /// <summary>
        /// Adds the other result's counts and appends its messages after this one's; for example, 2
        /// successes plus 3 gives 5.
        /// </summary>
        public void Aggregate(ActionResult result)
        {
            this.SuccessCount += result.SuccessCount;
            this.NotFoundCount += result.NotFoundCount;
            this._errors.AddRange(result.Errors);
        }
    }
}
