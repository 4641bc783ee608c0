/*
 * Holds effect settings only in this object's fields and touches no driver, so each device
 * instance keeps its own independent values. Every getter returns the last value given to its
 * setter, or zero before any set, and the SKU is fixed.
 */
namespace VistaHwWrapper 
{
    using RtkApoApiLib;

	class IDSpruseApiNoHw : RtkApoApiLib.IDSpruseApi
	{
        /// <summary>
        /// Values are stored exactly as passed: EnableNatureBass(5) makes GetNatureBass return 5,
        /// whereas the CNXT version reports 1.
        /// </summary>
        int enSSE;
        int enNatBass;
        int enPl2;
        int enHP;
        uint cw;
        uint dim;
        uint natBass;

        
        /// <summary>
        /// The id is ignored, since nothing here is keyed by device.
        /// </summary>
        public void Initialize(string pwszDeviceId) 
		{
        }

        public uint GetPceeSku() 
		{
            // Always licensed without watermark, so callers never see a Sound Room or unlicensed
            // SKU from this object.
            return (uint)SpruceEnum.EnumPceeSku.PCEE_SKU_LICENSED_NO_WATERMARK;
        }

        public void EnableSoundSpaceExpander(int bEnabled) 
		{
            enSSE = bEnabled;
        }
        public int GetSoundSpaceExpander() 
		{
            return enSSE;
        }
        public void EnableNatureBass(int bEnabled) 
		{
            enNatBass = bEnabled;
        }
        public int GetNatureBass() 
		{
            return enNatBass;
        }
        public void EnableFentetiaHeadphone(int bEnabled) 
		{
            enHP = bEnabled;
        }
        public int GetFentetiaHeadphone() 
		{
            return enHP;
        }
        public void EnablePrologicIIx(int bEnabled) 
		{
            enPl2 = bEnabled;
        }
        public int GetPrologicIIx() 
		{
            return enPl2;
        }
        /// <summary>
        /// No range check is made; any uint set here is returned unchanged by the matching getter.
        /// </summary>
        public void SetCenterWidth(uint dwCenterWidth) 
		{
            cw = dwCenterWidth;
        }
        public uint GetCenterWidth() 
		{ 
            return (cw);
        }
        public void SetDimension(uint dwDimension) 
		{ 
            dim = dwDimension;
        }
        public uint GetDimension() 
		{
            return (dim);
        }
        public void SetNatureBassBoost(uint nBoost) 
		{
            natBass = nBoost;
        }
        public uint GetNatureBassBoost() 
		{ 
            return (natBass);
        }
        
        public void IsEnableSoundSpaceExpanderChanged(RtkApoApiLib._tagpropertykey key, out int pbEnabled) 
        {
            throw new System.NotImplementedException();
        }
        
        public void IsEnableNatureBassChanged(RtkApoApiLib._tagpropertykey key, out int pbEnabled) 
        {
            throw new System.NotImplementedException();
        }
        
        public void IsEnableFentetiaHeadphoneChanged(RtkApoApiLib._tagpropertykey key, out int pbEnabled) 
        {
            throw new System.NotImplementedException();
        }
        
        public void IsEnablePrologicIIxChanged(RtkApoApiLib._tagpropertykey key, out int pbEnabled) 
        {
            throw new System.NotImplementedException();
        }

        public void IsCenterWidthChanged(RtkApoApiLib._tagpropertykey key, out uint pdwCenterWidth) 
        {
            throw new System.NotImplementedException();
        }
        
        public void IsDimensionChanged(RtkApoApiLib._tagpropertykey key, out uint pdwDimension) 
        {
            throw new System.NotImplementedException();
        }
        
        public void IsNatureBassBoostChanged(RtkApoApiLib._tagpropertykey key, ref uint pnBoost) 
        {
            throw new System.NotImplementedException();
        }
    }
}
