/*
 * Turns a running byte total into bytes per second and keeps the highest speed seen as MaxSpeed.
 */
using System;

namespace Launcher.AlphaBetaController
{
	public class NetworkSpeeder
	{
		private DateTime _lastTime;
		private double _lastSize;
		private double _maximumSpeed;
		public double MaxSpeed => _maximumSpeed;

		public double CalculateSpeed(double currentDownloadedSize)
		{
			if (_lastTime == default(DateTime))
			{
				_lastTime = DateTime.Now;
				_lastSize = currentDownloadedSize;
				return 0;
			}

			// _lastTime is set only by the first call, which returns 0, so later results average
			// over all the time since then: 10,000,000 bytes after 4 s gives 2,500,000.
			var now = DateTime.Now;
			var timeSpan = now - _lastTime;
			double seconds = timeSpan.TotalSeconds;

			if (seconds <= 0)
			{
				return 0;
			}

			// Вычисляем скорость в байтах в секунду
			double speed = currentDownloadedSize / seconds;
			if (speed > _maximumSpeed)
			{
				this._maximumSpeed = speed;
			}
			_lastSize = currentDownloadedSize;

			return speed;
		}
	}
}
