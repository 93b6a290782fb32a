/*
 * Data model for one task record: its project, job, language pair, assignee, word counts, planned
 * and threshold dates, instructions, and item counters with a progress value.
 */
using System;

namespace BRIRENEX.Mobile.Core.Models
{
    public class Task
    {
        public long Id { get; set; }
        /// <summary>
        /// Public settable properties despite the underscore names; nothing in this class fills
        /// them from the dates or TaskRemainingTime.
        /// </summary>
        public string _remainingTime { get; set; }
        public string _remainingDay { get; set; }
       
        public string ProjectName { get; set; }
        public string JobName { get; set; }
        public string Name { get; set; }
        public string SourceLanguage { get; set; }
        public string TargetLanguage { get; set; }
        public int StatusId { get; set; }
        public string AssigneeFullName { get; set; }
        public int TotalWords { get; set; }
        public int EffortWords { get; set; }
        /// <summary>
        /// DateTime is a value type, so any date left unset reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime PlannedStartDate { get; set; }
        public DateTime PlannedEndDate { get; set; }

        public string TaskType { get; set; }
        public string ExternalLink { get; set; }
        public DateTime StepThresholdStartDate { get; set; }
        public string JobInstructions { get; set; }
        public string Instructions { get; set; }
        public string JobContactFullName { get; set; }
        public int Flag { get; set; }
        public DateTime AcceptedDate { get; set; }
        public DateTime RejectedDate { get; set; }
        /// <summary>
        /// Stored exactly as assigned; it is not computed here from PlannedEndDate or any other
        /// date.
        /// </summary>
        public TimeSpan TaskRemainingTime { get; set; }


        /// <summary>
        /// Item counts are doubles, while TaskProgress is a float that callers set themselves; this
        /// class does not derive it from the counts.
        /// </summary>
        public double TotalItems { get; set; }
        public double NoWorkItems { get; set; }
        public double WorkedItems { get; set; }
        
        public float TaskProgress { get; set; }
    }
}
