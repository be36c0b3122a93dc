/*
 * Keeps a rolling window of the last 25 accepted round-trip samples and republishes their integer
 * mean, minimum and maximum after each accepted sample. UpdateLatency ignores its first two calls,
 * can skip a sample more than three times the current mean once that mean exceeds 100, and
 * recomputes all three figures under a lock on the queue. The getters read the fields without
 * taking that lock.
 */
using System;
using System.Collections.Generic;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public class LatencyInfo
    {
        const int SAMPLE_SIZE = 25;

        long latency;
        long lowLatency;
        long highLatency;
        int latencyUpdateCounter;
        bool spikeReceived;

        Queue<long> latencies = new Queue<long>();

        public void UpdateLatency(long Latency)
        {
            // The counter rises on every call, so the first two samples are discarded and the
            // third is the first one recorded.
            if((++latencyUpdateCounter) < 3)
            {
                return;
            }
                
            try
            {
                lock (latencies)
                {                    
                    long RoundTrip = Latency;

                    // Spike filter: with a mean of 150, a sample of 500 exceeds 450, so it sets
                    // the flag and is not recorded. The next sample is recorded whatever its size,
                    // and it clears the flag only if it is below 450.
                    if (!spikeReceived)
                    {
                        if (latency > 100 && RoundTrip > (latency * 3))
                        {
                            spikeReceived = true;
                            return;
                        }
                    }
                    else
                    {
                        if (latency > 100 && RoundTrip < (latency * 3))
                        {
                            spikeReceived = false;
                        }
                    }

                    
                    if (latencies.Count >= SAMPLE_SIZE)
                    {
                        latencies.Dequeue();
                    }

                    latencies.Enqueue(RoundTrip);

                    long Sum = 0;
                    long Min = 0;
                    long Max = 0;

                    // A running Min or Max of zero is treated as unset and is taken from the
                    // current sample.
                    foreach (long oneLatency in latencies)
                    {
                        if (Min == 0)
                        {
                            Min = oneLatency;
                        }

                        if (Max == 0)
                        {
                            Max = oneLatency;
                        }

                        if (oneLatency < Min)
                        {
                            Min = oneLatency;
                        }

                        if (oneLatency > Max)
                        {
                            Max = oneLatency;
                        }

                        Sum += oneLatency;
                    }
                    
                    // Integer division truncates. For example, samples 100, 200 and 301 give a
                    // mean of 200, a low of 100 and a high of 301.
                    latency = (Sum / latencies.Count);
                    lowLatency = Min;
                    highLatency = Max;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG_LOG, "Exception at LatencyInfo.UpdateLatency.", ex);
            }
        }

        public long Latency
        {
            get { return latency; }
        }

        public long LowLatency
        {
            get { return lowLatency; }
        }

        public long HighLatency
        {
            get { return highLatency; }
        }

    }
}
