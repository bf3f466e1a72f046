// Stand-in for Google Mobile Ads' (AdMob) ad request and its builder.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        internal List<string> testDevices;
        internal List<string> keywords;
        internal Gender? gender;
        internal DateTime? birthday;
        internal bool? childDirected;
        internal Dictionary<string, string> extras;

        AdRequest()
        {
        }

        public class Builder
        {
            readonly List<string> testDevices = new List<string>();
            readonly List<string> keywords = new List<string>();
            readonly Dictionary<string, string> extras = new Dictionary<string, string>();
            Gender? gender;
            DateTime? birthday;
            bool? childDirected;

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public Builder AddKeyword(string keyword)
            {
                keywords.Add(keyword);
                return this;
            }

            public Builder SetGender(Gender value)
            {
                gender = value;
                return this;
            }

            public Builder SetBirthday(DateTime value)
            {
                birthday = value;
                return this;
            }

            public Builder TagForChildDirectedTreatment(bool value)
            {
                childDirected = value;
                return this;
            }

            public Builder AddExtra(string key, string value)
            {
                extras[key] = value;
                return this;
            }

            public AdRequest Build()
            {
                AdRequest request = new AdRequest();
                request.testDevices = new List<string>(testDevices);
                request.keywords = new List<string>(keywords);
                request.gender = gender;
                request.birthday = birthday;
                request.childDirected = childDirected;
                request.extras = new Dictionary<string, string>(extras);
                return request;
            }
        }
    }
}
