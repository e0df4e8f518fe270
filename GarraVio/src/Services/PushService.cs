/*
 * Registers or removes a device id for push notifications. Each method builds a form-encoded body
 * and hands it, with the calling page and a true flag, to WebClientHelper.PostAsync, returning
 * that OperationResult unchanged.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using GarraVio.Constants;
using GarraVio.Helpers;
using GarraVio.Models;
using Xamarin.Forms;

namespace GarraVio.Services
{
    public class PushService
    {
        public static async Task<OperationResult<string>> PostDeviceId(string deviceId, DeviceType deviceType, Page page)
        {
            var postData = new List<KeyValuePair<string, string>>();
            // The enum is sent as its numeric value, so a member with value 2 is posted as "2".
            postData.Add(new KeyValuePair<string, string>("DeviceType", ((int)deviceType).ToString()));
            postData.Add(new KeyValuePair<string, string>("DeviceId", deviceId));
            FormUrlEncodedContent requestBody = new FormUrlEncodedContent(postData);
            return await WebClientHelper.PostAsync($"{StringConstants.RootApiUrl}api/push/adddevice", requestBody, page, true);
        }

        public static async Task<OperationResult<string>> DeleteDeviceId(string deviceId, Page page)
        {
            var postData = new List<KeyValuePair<string, string>>();
            // Removal sends only the device id; the device type given at registration is not
            // repeated.
            postData.Add(new KeyValuePair<string, string>("DeviceId", deviceId));
            FormUrlEncodedContent requestBody = new FormUrlEncodedContent(postData);
            return await WebClientHelper.PostAsync($"{StringConstants.RootApiUrl}api/push/deletedevice", requestBody, page, true);
        }
    }
}
