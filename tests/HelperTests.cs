/*
 * Unit tests for the toolkit's helpers, run without the engine fixture. They cover colour
 * conversions between hex, HSB, grayscale and monochrome, audio volume statistics and bounds
 * corners. They also cover the serializable and case-insensitive dictionaries, request headers and
 * responses, the two singleton holders, polling waits, and the max/min-or-default selectors. Each
 * case spells out its inputs and its exact output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Evritra.XR.Core.Tests
{
    public class ColorTests
    {
        [Fact]
        public void HexGoesOutAndBack()
        {
            // 255 × 0.5 = 127.5 rounds to 128 (hex 80) and 255 × 0.25 = 63.75 rounds to 64 (hex
            // 40); the alpha pair is written only when asked for.
            var color = new Color(1f, 0.5f, 0f, 0.25f);
            Assert.Equal("#FF8000", color.ToHex());
            Assert.Equal("#FF800040", color.ToHex(true));
            Color32 back = "#FF800040".ToColor();
            Assert.Equal((255, 128, 0, 64), (back.r, back.g, back.b, back.a));
            // The three-digit form doubles each digit, so 0F0 reads as 00FF00.
            Assert.Equal(new Color(0f, 1f, 0f, 1f), "#0F0".ToColor());
        }

        [Fact]
        public void BadHexGivesTheDefault()
        {
            var fallback = new Color(0.1f, 0.2f, 0.3f, 0.4f);
            // Five digits or a missing # fall back to the given colour; bad hex digits with no
            // fallback give the all-zero Color.
            Assert.Equal(fallback, "#12345".ToColor(fallback));
            Assert.Equal(fallback, "FF0000".ToColor(fallback));
            Assert.Equal(new Color(), "#GG0000".ToColor());
        }

        [Theory]
        [InlineData(0.5f, 1f, 1f, 0f, 1f, 1f)]
        [InlineData(0f, 1f, 1f, 1f, 0f, 0f)]
        [InlineData(0.75f, 0.5f, 0.8f, 0.6f, 0.4f, 0.8f)]
        [InlineData(0f, 0f, 0f, 0f, 0f, 0f)]
        [InlineData(0f, 0f, 0.5f, 0.5f, 0.5f, 0.5f)]
        public void HsbToColourAndBack(float h, float s, float b, float r, float g, float bl)
        {
            // For (0.75, 0.5, 0.8): the largest channel equals the brightness, 0.8, and the
            // smallest is 0.8 × (1 − 0.5) = 0.4. Hue 0.75 lies halfway from blue to magenta, so
            // red sits halfway between them at 0.6. Greys come back with hue 0, and alpha passes
            // through unchanged.
            var color = new Vector4(h, s, b, 0.5f).ToColor();
            Assert.Equal(r, color.r, 4);
            Assert.Equal(g, color.g, 4);
            Assert.Equal(bl, color.b, 4);
            Assert.Equal(0.5f, color.a);
            var hsba = color.ToHsba();
            Assert.Equal((h, s, b, 0.5f), (MathF.Round(hsba.x, 4), MathF.Round(hsba.y, 4), MathF.Round(hsba.z, 4), hsba.w));
        }

        [Fact]
        public void GrayscaleWeighsAndTruncates()
        {
            var gray = new Color32(200, 100, 50, 7).ToGrayscale();
            // 200 * 0.299 + 100 * 0.587 + 50 * 0.114 = 124.2
            Assert.Equal((124, 124, 124, 7), (gray.r, gray.g, gray.b, gray.a));
            Assert.Equal(0, new Color32(0, 1, 0, 255).ToGrayscale().r); // 0.587 truncates
        }

        [Fact]
        public void MonochromeIsBlackAtTheThreshold()
        {
            // The default threshold sends 128 to black and 129 to white; a threshold of 50 makes
            // 60 white.
            Assert.Equal(0, new Color32(128, 128, 128, 255).ToMonochrome().r);
            Assert.Equal(255, new Color32(129, 129, 129, 255).ToMonochrome().g);
            Assert.Equal(255, new Color32(60, 60, 60, 255).ToMonochrome(50).b);
        }
    }

    public class AudioAndBoundsTests
    {
        [Fact]
        public void AverageVolumeIsTheMeanOfAbsoluteValues()
        {
            // Null or empty input gives -1; two samples average their magnitudes, (0.25 + 0.75) /
            // 2 = 0.5.
            Assert.Equal(-1, AudioExtensions.AverageVolume(null));
            Assert.Equal(-1, AudioExtensions.AverageVolume(new float[0]));
            Assert.Equal(-0.5f, AudioExtensions.AverageVolume(new[] { -0.5f }));
            Assert.Equal(0.5f, AudioExtensions.AverageVolume(new[] { -0.25f, 0.75f }));
        }

        [Fact]
        public void MinimumVolumeIsFlooredAtTheThreshold()
        {
            // Empty input gives -1. Of 0.5, 0.2 and 0.9, the smallest (0.2) comes back above a 0.1
            // threshold, while a 0.3 threshold lifts the result to 0.3.
            Assert.Equal(-1, AudioExtensions.MinimumVolume(new float[0], 0.1f));
            Assert.Equal(0.05f, AudioExtensions.MinimumVolume(new[] { 0.05f }, 0.1f));
            Assert.Equal(0.2f, AudioExtensions.MinimumVolume(new[] { 0.5f, 0.2f, 0.9f }, 0.1f));
            Assert.Equal(0.3f, AudioExtensions.MinimumVolume(new[] { 0.5f, 0.2f, 0.9f }, 0.3f));
        }

        [Fact]
        public void BoundsHaveEightCorners()
        {
            // The extents are half the size, (1, 2, 3). Relative corners take every sign
            // combination of them, and the first and last absolute corners are the centre minus
            // and plus the extents.
            var bounds = new Bounds(new Vector3(10, 20, 30), new Vector3(2, 4, 6));
            var relative = bounds.GetCorners(false);
            Assert.Equal(8, relative.Distinct().Count());
            Assert.All(relative, c => Assert.Equal((1f, 2f, 3f), (Math.Abs(c.x), Math.Abs(c.y), Math.Abs(c.z))));
            Assert.Equal(new Vector3(9, 18, 27), bounds.GetCorners()[0]);
            Assert.Equal(new Vector3(11, 22, 33), bounds.GetCorners()[7]);
        }
    }

    public class CollectionTests
    {
        /// <summary>
        /// Fills the private arrays as a load would, then runs the after-deserialize callback that
        /// rebuilds the entries from them.
        /// </summary>
        private static SerializableDictionary<string, int> Load(string[] keys, int[] values)
        {
            var dictionary = new SerializableDictionary<string, int>();
            typeof(SerializableDictionary<string, int>).GetField("_keys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(dictionary, keys);
            typeof(SerializableDictionary<string, int>).GetField("_values", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(dictionary, values);
            ((ISerializationCallbackReceiver)dictionary).OnAfterDeserialize();
            return dictionary;
        }

        [Fact]
        public void SerializableDictionaryRoundTrips()
        {
            var saved = new SerializableDictionary<string, int> { { "a", 1 }, { "b", 2 } };
            ((ISerializationCallbackReceiver)saved).OnBeforeSerialize();
            // Before-serialize copies the entries into _keys and _values; the result is sorted
            // below because entry order is not part of the check.
            var keys = (string[])typeof(SerializableDictionary<string, int>).GetField("_keys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(saved);
            var values = (int[])typeof(SerializableDictionary<string, int>).GetField("_values", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(saved);
            var loaded = Load(keys, values);
            Assert.Equal(new[] { ("a", 1), ("b", 2) }, loaded.Select(p => (p.Key, p.Value)).OrderBy(p => p.Key));
        }

        [Fact]
        public void SerializableDictionaryEdgeCases()
        {
            var empty = new SerializableDictionary<string, int>();
            int items = 0;
            foreach (var pair in empty)
                items++;
            Assert.Equal(0, items);
            ((ISerializationCallbackReceiver)empty).OnBeforeSerialize();
            ((ISerializationCallbackReceiver)empty).OnAfterDeserialize();
            Assert.Empty(empty);
            Assert.Throws<KeyNotFoundException>(() => empty["missing"]);
            Assert.False(empty.TryGetValue("missing", out _));
            Assert.False(empty.ContainsKey("missing"));

            // A key without a value gets the default 0. A repeated key keeps one entry holding the
            // later value, and Add of an existing key throws.
            var moreKeys = Load(new[] { "a", "b", "c" }, new[] { 1, 2 });
            Assert.Equal(0, moreKeys["c"]);
            var repeated = Load(new[] { "a", "a" }, new[] { 1, 2 });
            Assert.Equal((1, 2), (repeated.Count, repeated["a"]));
            Assert.Throws<ArgumentException>(() => repeated.Add("a", 3));
        }

        [Fact]
        public void HeadersAndIgnoreCaseKeys()
        {
            var headers = new RequestHeaders { Accept = "text/plain" };
            Assert.Equal("text/plain", headers["Accept"]);
            Assert.Equal(string.Empty, headers.Authorization);
            // Keys match ignoring case: KEY overwrites the value but the first spelling, Key,
            // stays, and the case-blind sort puts a before Key.
            var dictionary = new SortedIgnoreCaseDictionary<int> { ["Key"] = 1, ["KEY"] = 2, ["a"] = 3 };
            Assert.Equal(new[] { "a", "Key" }, dictionary.Keys);
            Assert.Equal(2, dictionary["key"]);
        }

        [Fact]
        public void ResponsesCarryResultOrErrors()
        {
            var ok = new Response<int>(5);
            Assert.Equal((5, false), (ok.Result, ok.HasErrors));
            var failed = Response<int>.CreateErrorResponse("down");
            Assert.True(failed.HasErrors);
            // The error response carries code -100 and the given text as its status.
            Assert.Equal("{\nErrorCode: -100\nStatus: down\n}\n", failed.Errors.ToString());
        }
    }

    public class SingletonClassTests
    {
        public class Shared { }

        public class Hidden { private Hidden() { } }

        public class Open { }

        [Fact]
        public void OneInstanceEach()
        {
            // SingletonLR builds Hidden through its private constructor but throws for Open, whose
            // constructor is public.
            Assert.Same(SingletonClass<Shared>.Instance, SingletonClass<Shared>.Instance);
            Assert.Same(SingletonLR<Hidden>.Instance, SingletonLR<Hidden>.Instance);
            Assert.Throws<InvalidOperationException>(() => SingletonLR<Open>.Instance);
        }
    }

    public class TimingAndSelectionTests
    {
        [Fact]
        public async Task UntilAndWhilePollTheirPredicates()
        {
            var calls = 0;
            // UntilAsync polls until the predicate is true, so calls reaches 3; WhileAsync then
            // polls while it is true, counting from 3 down to 0, where it first fails.
            Assert.True(await Timing.UntilAsync(() => ++calls >= 3));
            Assert.Equal(3, calls);
            Assert.True(await Timing.WhileAsync(() => --calls > 0));
            Assert.Equal(0, calls);
        }

        [Fact]
        public void MaxAndMinOfDefault()
        {
            // Empty input yields the element type's default, null or 0. Ties keep the first found,
            // b among the 7s and d among the 1s, and a null source throws.
            Assert.Null(new string[0].MaxOfDefault());
            Assert.Equal(0, new int[0].MinOfDefault());
            var items = new[] { (3, "a"), (7, "b"), (7, "c"), (1, "d"), (1, "e") };
            var byNumber = Comparer<(int, string)>.Create((l, r) => l.Item1.CompareTo(r.Item1));
            Assert.Equal("b", items.MaxOfDefault(byNumber).Item2);
            Assert.Equal("d", items.MinOfDefault(byNumber).Item2);
            Assert.Throws<ArgumentNullException>(() => ((int[])null).MaxOfDefault());
        }
    }
}
