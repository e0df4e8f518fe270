/*
 * Result wrappers: a success flag with a message, and a typed variant that also carries a value.
 */
namespace GarraVio.Helpers
{
    public class OperationResult
    {
        public OperationResult()
        {
        }

        public string ResultMessage { get; set; }

        public bool IsSuccess { get; set; }
    }

    public class OperationResult<T> : OperationResult
    {
        public OperationResult()
        {
        }

        public T Result { get; set; }

        /// <summary>
        /// True when the call failed, or succeeded with a null value; for non-nullable value types,
        /// only the flag matters.
        /// </summary>
        public bool NullOrFailed
        {
            get
            {
                return Result == null || !IsSuccess;
            }
        }
    }
}
