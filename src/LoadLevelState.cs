/*
 * Prepares a level before play by loading it, placing a new car at the "Start" marker or a
 * fallback point, and disabling every entity. After StateSpecific has run 61 times it moves to
 * PlayLevelState, and End turns the entities back on.
 */
namespace ObsaRa
{
	public class LoadLevelState : State
	{
		int m_iStartCount;
		
		public override bool Begin()
		{
			m_xGame.m_xGameProgress.LoadLevel(m_xGame.m_iLevelToLoad);

			m_xGame.m_xCar = m_xGame.m_xEntityManager.CreateEntity<Car>();
			
			EntityBase xStart = m_xGame.m_xEntityManager.Get("Start");
			if (xStart != null)
			{
				m_xGame.m_xCar.Position = xStart.Position;
				xStart.SafeDelete = true;
			}
			else
			{
				m_xGame.m_xCar.Position = new Microsoft.Xna.Framework.Vector2(-10, 10);
			}
			
			m_iStartCount = 0;
			
			m_xGame.m_xEntityManager.EnableAll(false);
			
			EntityBase xSecret = m_xGame.m_xEntityManager.Get("Secret");
			
			if (xSecret != null)
			{
				if (m_xGame.m_xGameProgress.HasFoundSecret(m_xGame.m_iLevelToLoad))
				{
					xSecret.SafeDelete = true;
				}
			}
			
			return true;
		}
		
		
		public override bool StateSpecific()
		{
			m_iStartCount++;
			// This counts calls rather than time: the switch is first requested on the 61st call
			// after Begin reset the counter.
			if (m_iStartCount > 60)
			{
				m_xGame.m_xStateManager.ChangeState("PlayLevelState");
			}
			return true;
		}
		
		
		public override bool End()
		{
			m_xGame.m_xEntityManager.EnableAll(true);
			return true;	
		}
	}
}
