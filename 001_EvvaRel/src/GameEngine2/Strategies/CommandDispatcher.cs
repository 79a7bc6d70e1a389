namespace GameEngine2.Strategies
{
}
