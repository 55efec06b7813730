/*
 * Request body that ActivateApi serializes to JSON; successful alerts echo its UserName, Key and
 * Guid.
 */
using System;

namespace ErrorReporter
{
    public class UserRegister
    {
        public string UserName { get; set; }
        public string BoxDetails { get; set; }
        public string Key { get; set; }
        public Guid Guid { get; set; }
        public string RegType { get; set; }
        public bool Reset { get; set; }
    }
}
