/*
 * Holds a model name, or the exception raised while getting it.
 */
using System;

namespace MelteRo.Steps
{
    public class ModelNameResponse
    {
        public string ModelName { get; set; }
        public Exception Error { get; set; }
    }
}
