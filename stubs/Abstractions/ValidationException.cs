// Stand-in for the platform's abstractions library: the exception of a failed validation.
using System;

namespace Braroro.Elvovia.TC.Libs.Abstractions
{
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message)
        {
        }
    }
}
