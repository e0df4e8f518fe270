/*
 * Checks helper rules without going through any screen. It covers the email pattern, how
 * InvokeSafe turns a thrown exception into a failed result that carries its message, and how
 * WebClientHelper.InvokeSafe skips the work entirely while the connectivity switch is off.
 */
using System;
using System.Threading.Tasks;
using GarraVio.Constants;
using GarraVio.Helpers;
using Plugin.Connectivity;
using Xunit;

namespace GarraVio.Tests
{
    public class RuleTests
    {
        [Fact]
        public void EmailValidationAcceptsAddressesAndRejectsMalformedOnes()
        {
            Assert.True(ValidationHelper.IsValidEmail("ivan.petrov@mail.example"));
            Assert.False(ValidationHelper.IsValidEmail("ivan@"));
            Assert.False(ValidationHelper.IsValidEmail("ivan mail.example"));
        }

        [Fact]
        public void InvokeSafeTurnsAnExceptionIntoAFailureWithItsMessage()
        {
            var success = OperationResultHelper.InvokeSafe(() => 42);
            // The type argument has to be given explicitly, because a lambda that only throws
            // gives nothing to infer int from.
            var failure = OperationResultHelper.InvokeSafe<int>(() => throw new InvalidOperationException("broken"));

            Assert.True(success.IsSuccess);
            Assert.Equal(42, success.Result);
            Assert.False(failure.IsSuccess);
            Assert.Equal("broken", failure.ResultMessage);
            Assert.False(success.NullOrFailed);
            Assert.True(failure.NullOrFailed);
        }

        [Fact]
        public async Task OfflineWorkIsNotRunAndFailsWithTheConnectionMessage()
        {
            var ran = false;
            CrossConnectivity.Current.IsConnected = false;
            try
            {
                // The lambda sets ran, so the assertion below can prove the work was never started
                // while offline.
                var result = await WebClientHelper.InvokeSafe(() => { ran = true; return Task.FromResult(1); }, null);

                Assert.False(result.IsSuccess);
                Assert.Equal(StringConstants.ConnectionErrorMessage, result.ResultMessage);
                Assert.False(ran);
            }
            finally
            {
                // CrossConnectivity.Current is one static instance shared by all tests, so the
                // switch is restored even when an assertion fails.
                CrossConnectivity.Current.IsConnected = true;
            }
        }
    }
}
