using Xunit;

namespace Game.Tests.Views
{
	/// <summary>
	/// The priority queue the game's event queues are built on: the largest priority is served
	/// first, first in first out within one priority.
	/// </summary>
	public class PriorityQueueTests
	{
		[Fact]
		public void Highest_priority_first_and_first_in_first_out_within_a_priority()
		{
			var queue = new PriorityQueue<string>();
			queue.Enqueue("low", 1);
			queue.Enqueue("high-a", 5);
			queue.Enqueue("high-b", 5);
			queue.PushAtPriority(1, "low-front");

			Assert.Equal(4, queue.Count);
			Assert.Equal("high-a", queue.Dequeue());
			Assert.Equal("high-b", queue.Dequeue());
			Assert.Equal("low-front", queue.Dequeue());
			Assert.Equal("low", queue.Dequeue());
			Assert.Null(queue.Dequeue());
			Assert.True(queue.Empty);
		}

		[Fact]
		public void Dequeue_above_a_priority_takes_only_strictly_higher_items()
		{
			var queue = new PriorityQueue<string>();
			queue.Enqueue("three", 3);

			Assert.False(queue.ItemsExistWithHigherPriority(3));
			Assert.Null(queue.DequeueIfAbovePriority(3));
			Assert.Equal(1, queue.Count);
			Assert.Equal("three", queue.DequeueIfAbovePriority(2));
			Assert.True(queue.Empty);
		}
	}
}
