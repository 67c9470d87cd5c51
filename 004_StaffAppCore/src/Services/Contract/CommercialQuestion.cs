/*
 * Data record holding a requested execution date, customer contact details and a task description,
 * with no behavior.
 */
using System;
namespace StaffApp.Core.Services.Contract
{
    public class CommercialQuestion
    {
        public DateTime RequestedExecutionDate { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhone { get; set; }
        public string CustomerEmail { get; set; }
        public string TaskDescription { get; set; }
    }
}
