using Common.SolmetorParam;
using IOGuide2.Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IOGuide2.Core.Models
{
    /// <summary>
    /// I/O 크기를 나타내는 interface
    /// </summary>
    public interface IDataSize
    {
        /// <summary>
        /// IO Model을 반환한다.
        /// </summary>
        [JsonIgnore]
        SolmetorIO IO { get; }

        /// <summary>
        /// 입력 크기
        /// </summary>
        [JsonIgnore]
        byte InputLength { get; }

        /// <summary>
        /// 출력 크기
        /// </summary>
        [JsonIgnore]
        byte OutputLength { get; }

        /// <summary>
        /// 입력 최대 크기
        /// </summary>
        [JsonIgnore]
        byte InputMaxSize { get; }

        /// <summary>
        /// 출력 최대 크기
        /// </summary>
        [JsonIgnore]
        byte OutputMaxSize { get; }

        /// <summary>
        /// Input Image를 생성한다.
        /// </summary>
        InputImage BuildInput();

        /// <summary>
        /// Output image를 생성한다.
        /// </summary>
        OutputImage BuildOutput();

        /// <summary>
        /// 객체를 초기화한다.
        /// </summary>
        void Init();

        /// <summary>
        /// DeSerialize 시 호출
        /// </summary>
        /// <param name="jObject"></param>
        /// <param name="reader"></param>
        void Read(JObject jObject, JsonReader reader);

        /// <summary>
        /// IO 크기 설정 유형에 따라 Serialize 한다.
        /// </summary>
        /// <param name="writer"></param>
        void Write(JsonWriter writer);

        /// <summary>
        /// IO 크기 UI Mapper 클래스 반환
        /// </summary>
        /// <returns></returns>
        IIODataSizeEditProperty GetEditProperty();
    }

    internal interface IDataSizeInternal : IDataSize
    {
        /// <summary>
        /// IO Model을 반환한다.
        /// </summary>
        [JsonIgnore]
        new SolmetorIO IO { get; set; }
    }

    public interface IIODataSizeEditProperty : ISpecParam
    {
        IVariableDataSize VariableDataSize { get; }
        void SetValue(IVariableDataSize variableDataSize);
    }

    /// <summary>
    /// 입력 및 출력 데이터가 Variable인 모듈의 interface
    /// </summary>
    public interface IVariableDataSize : IDataSize
    {
        /// <summary>
        /// 변며된 데이터 크기에 따른 IO 데이터 설명
        /// </summary>
        [JsonIgnore]
        string Description { get; }

        /// <summary>
        /// 변경된 입력 크기
        /// </summary>
        [JsonIgnore]
        byte InputVariableSize { get; }

        /// <summary>
        /// 변경된 출력 크기
        /// </summary>
        [JsonIgnore]
        byte OutputVariableSize { get; }

        /// <summary>
        /// 입력 이미지 파라미터를 반환한다.
        /// </summary>
        [JsonIgnore]
        IParam[] InputImageParams { get; }

        /// <summary>
        /// 출력 이미지 파라미터를 반환한다.
        /// </summary>
        [JsonIgnore]
        IParam[] OutputImageParams { get; }

        /// <summary>
        /// I/O 데이터 크기에 따른 Input, Output Image 정보를 반환한다
        /// </summary>
        void Update();

        /// <summary>
        /// I/O 데이터 설명이 변경되었을 때 호출할 action 실행. (설명 변경 및 나머지 UI 갱신에 사용)
        /// </summary>
        /// <param name="oldDescription"></param>
        void InvokeUpdatedAction(string oldDescription);
    }
}
