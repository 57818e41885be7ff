namespace XT3000PrinterLibrary.Printers
{
    /// <summary>
    /// 潜在的切刀流程
    /// </summary>
    public interface IManualCutCallback {

        // 切刀开始
         void CutStart();

        // 切刀超时
		 void CutTimeout();

        
        // 切刀正常，直接忽略
        void CutOK();
	}

}
