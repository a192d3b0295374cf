/*
 * Checks that MaterialFactory builds one DontSave material per shader name and throws
 * ArgumentException for an unknown name. After Dispose the old material equals null, and a new one
 * is built.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace Tests
{
	public class MaterialFactoryTests
	{
		[Fact]
		public void MaterialsAreCachedByShaderAndDisposed()
		{
			new Shader("Hidden/Post FX/Bloom");
			var factory = new MaterialFactory();
			var bloom = factory.Get("Hidden/Post FX/Bloom");
			Assert.Equal("PostFX - Bloom", bloom.name);
			Assert.Equal(HideFlags.DontSave, bloom.hideFlags);
			Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
			Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Unknown"));

			factory.Dispose();
			Assert.True(bloom == null);
			var again = factory.Get("Hidden/Post FX/Bloom");
			Assert.NotSame(bloom, again);
			Assert.True(again != null);
		}
	}
}
