/*
 * Contract for collecting a video bonus, which reports new balances or failure through callbacks.
 */
using System;

public interface IAdBonusServer
{
	void VideoBonus_Collect(Action<DorveRo.Network.IBalances> successCallback, Action failureCallback);
}
