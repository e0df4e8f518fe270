/*
 * Factory methods for OperationResult objects, plus InvokeSafe, which runs a delegate and turns
 * either its return value or any thrown exception into a typed result.
 */
using System;

namespace GarraVio.Helpers
{
    public class OperationResultHelper
    {
        public OperationResultHelper()
        {
        }

        public static OperationResult<T> CreateSuccess<T>(
            T value,
            string resultMessage = "Success")
        {
            return new OperationResult<T>
            {
                ResultMessage = resultMessage,
                IsSuccess = true,
                Result = value
            };
        }

        /// <summary>
        /// Returns the untyped base result, so callers get only the exception message and no value;
        /// the exception must not be null.
        /// </summary>
        public static OperationResult CreateFailure(
            Exception exception)
        {
            var result = new OperationResult
            {
                ResultMessage = exception.Message,
                IsSuccess = false
            };

            return result;
        }

        public static OperationResult<T> CreateFailure<T>(
            string resultMessage = "Ошибка")
        {
            return new OperationResult<T>
            {
                ResultMessage = resultMessage,
                IsSuccess = false,
                Result = default(T)
            };
        }

        /// <summary>
        /// Catches every exception type and keeps only ex.Message, leaving Result as default(T). A
        /// delegate that returns null still counts as success, which NullOrFailed reports.
        /// </summary>
        public static OperationResult<T> InvokeSafe<T>(
            Func<T> actionFunc)
        {
            try
            {
                var value = actionFunc();

                return CreateSuccess(value);
            }
            catch (Exception ex)
            {
                return CreateFailure<T>(ex.Message);
            }
        }
    }
}
