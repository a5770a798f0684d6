using UnityEngine;
using Xunit;

public class MoverTests : GameTest
{
	[Fact]
	public void SimpleRotateTurnsByItsRateEachSecond()
	{
		SimpleRotate rotate = null;
		StartScene(() => rotate = new GameObject("spinner").AddComponent<SimpleRotate>());
		Run("wait 1");
		Assert.Equal(10f, rotate.transform.localEulerAngles.y, 0);
	}
}
