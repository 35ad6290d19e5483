/*
 * Receives the Samsung accessory agent from SAAgentV2.RequestAgent and keeps it in a static
 * property. Send and Cancel then forward to that property. The type is registered as the
 * Xamarin.Forms dependency for ISAService.
 */
using Android.Content;
using Com.Samsung.Android.Sdk.Accessory;
using Fitness.Shared.Runtime;
using myNotifications;
using System;

[assembly: Xamarin.Forms.Dependency(typeof(ixvaTec.Droid.Watch.AgentCallback))]

namespace ixvaTec.Droid.Watch
{
    [PreserveAttribute(AllMembers = true)]
    public class AgentCallback : Java.Lang.Object, SAAgentV2.IRequestAgentCallback, ISAService
    {
        /// <summary>
        /// This property is static, so every AgentCallback instance shares the agent delivered to
        /// whichever instance was last called.
        /// </summary>
        public static SAAgentService Service { get; set; }

        /// <summary>
        /// Returns the agent's own Cancel result, then releases the agent and clears the property.
        /// With no agent, or on any exception, it returns false.
        /// </summary>
        public bool Cancel()
        {
            bool result = false;

            try
            {
                if (Service != null)
                    result = Service.Cancel();

                if (Service != null)
                {
                    Service.ReleaseAgent();
                    Service = null;
                }
            }
            catch (System.Exception ex)
            {
                result = false;
            }

            return result;
        }

        public void OnAgentAvailable(SAAgentV2 p0)
        {
            System.Console.WriteLine("agent found");
            // The cast throws if the SDK delivers an agent of a different SAAgentV2 type.
            Service = (SAAgentService)p0;
        }

        public void OnError(int p0, string p1)
        {
            System.Console.WriteLine("agent not found");
        }

        /// <summary>
        /// Returns false until OnAgentAvailable has stored an agent.
        /// </summary>
        public bool Send(string data)
        {
            if (Service != null)
                return Service.Send(data);
            else
                return false;
        }
    }
}
