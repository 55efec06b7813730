/*
 * Holds the service's activation reply: a success flag, a message and an optional expiry date.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErrorReporter
{
    public class RegisterResult
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        [DisplayFormat(DataFormatString = "{0:d}")]
        public Nullable<DateTime> ExpiryDate { get; set; }
    }
}
