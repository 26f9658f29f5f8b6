/*
 * Inspector attribute marking a field as a Spine atlas region, optionally naming the atlas asset
 * field.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SpineAtlasRegion : PropertyAttribute
    {
		public SpineAtlasRegion(string atlasAssetField = "")
		{
			this.atlasAssetField = atlasAssetField;
		}


		public string atlasAssetField;
	}
}
