// Stands in for GoogleMobileAds.Api.AdRequest and its Builder; the child-directed tag stays readable for tests.
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        internal bool? TagForChildDirectedTreatment { get; private set; }

        public class Builder
        {
            private bool? tagForChildDirectedTreatment;

            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
            {
                this.tagForChildDirectedTreatment = tagForChildDirectedTreatment;
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest { TagForChildDirectedTreatment = tagForChildDirectedTreatment };
            }
        }
    }
}
