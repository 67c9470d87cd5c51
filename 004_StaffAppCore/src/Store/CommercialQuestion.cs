/*
 * Carries a customer's name, phone, email, a task description and the requested execution date for
 * a commercial question.
 */
using System;

namespace StaffApp.Core.Store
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
